// Stand-in for the unserved library Acr.UserDialogs: only the members GardeLor calls, written from its callers.
// Interfaces and config types only: the host provides the IUserDialogs implementation and sets
// UserDialogs.Instance (006 MvxApp registers that instance as the IUserDialogs singleton).
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }
    public enum InputType { Default, Email, Name, Number, DecimalNumber, Password, NumericPassword, Phone, Url }
    public interface IStandardDialogConfig { string? Title { get; set; } string? Message { get; set; } }
    public class AlertConfig : IStandardDialogConfig { public string? Title { get; set; } public string? Message { get; set; } public string OkText { get; set; } = "Ok"; public Action? OnAction { get; set; } }
    public class ConfirmConfig : IStandardDialogConfig { public string? Title { get; set; } public string? Message { get; set; } public string OkText { get; set; } = "Ok"; public string CancelText { get; set; } = "Cancel"; public Action<bool>? OnAction { get; set; } }
    public class PromptResult { public PromptResult(bool ok, string text) { Ok = ok; Text = text; } public bool Ok { get; } public string Text { get; } public string Value => Text; }
    public class PromptConfig : IStandardDialogConfig
    {
        public string? Title { get; set; } public string? Message { get; set; } public string OkText { get; set; } = "Ok"; public string CancelText { get; set; } = "Cancel";
        public string? Text { get; set; } public string? Placeholder { get; set; } public int? MaxLength { get; set; } public InputType InputType { get; set; }
        public Action<PromptResult>? OnAction { get; set; } public Action<PromptTextChangedArgs>? OnTextChanged { get; set; }
    }
    public class PromptTextChangedArgs { public string Value { get; set; } = ""; public bool IsValid { get; set; } = true; }
    public interface IProgressDialog : IDisposable { string Title { get; set; } int PercentComplete { get; set; } bool IsShowing { get; } void Show(); void Hide(); }
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string? title = null, string? okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string? title = null, string? okText = null, CancellationToken? cancelToken = null);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string? title = null, string? okText = null, string? cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string? title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string? title = null, Action? onCancel = null, string? cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig cfg);
    }
    /// <summary>A short message (010 sets the colours; a console host only prints Message).</summary>
    public class ToastConfig
    {
        public static System.Drawing.Color? DefaultBackgroundColor { get; set; }
        public static System.Drawing.Color? DefaultMessageTextColor { get; set; }
        public static TimeSpan DefaultDuration { get; set; } = TimeSpan.FromSeconds(2.5);
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; } = DefaultBackgroundColor;
        public System.Drawing.Color? MessageTextColor { get; set; } = DefaultMessageTextColor;
        public TimeSpan Duration { get; set; } = DefaultDuration;
        public Action? Action { get; set; }
    }
    /// <summary>Runs an action once, on the first Dispose.</summary>
    public class DisposableAction : IDisposable
    {
        private Action? action;
        public DisposableAction(Action action) { this.action = action ?? throw new ArgumentNullException(nameof(action)); }
        public void Dispose() => Interlocked.Exchange(ref action, null)?.Invoke();
    }
    /// <summary>
    /// Instance is null until a host sets it and its getter checks nothing; the library's getter
    /// throws when no instance has been set.
    /// </summary>
    public static class UserDialogs { public static IUserDialogs Instance { get; set; } = null!; }
}
