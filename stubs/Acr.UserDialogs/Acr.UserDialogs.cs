// Stand-in for the unserved library Acr.UserDialogs: only the members GardeLor calls, written from its callers.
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
    }
    public static class UserDialogs { public static IUserDialogs Instance { get; set; } = null!; }
}
