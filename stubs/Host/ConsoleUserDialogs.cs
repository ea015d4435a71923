// Console host: stands in for 010 SoUserDialogs (Acr.UserDialogs on the Android
// activity). Alerts, toasts and progress print a line; confirm and prompt print the question and
// read the answer from the console (ConsoleInput). The host sets UserDialogs.Instance to the
// container's instance of this class, so 006 MvxApp's late IUserDialogs registration is the same
// object that view models get injected.
#nullable enable annotations
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host
{
    [Service(typeof(IUserDialogs), ServiceBehaviour.Singleton)]
    public class ConsoleUserDialogs : IUserDialogs
    {
        /// <summary>Typed as the answer to a prompt to press its cancel button.</summary>
        public const string CancelAnswer = "!cancel";

        /// <summary>Counts dialogs shown (the host waits for quiet after a command).</summary>
        public static int Shown;

        private static string Heading(string? title, string? message)
        {
            if (string.IsNullOrEmpty(title)) return message ?? string.Empty;
            if (string.IsNullOrEmpty(message)) return title!;
            return title + ": " + message;
        }

        public IDisposable Alert(string message, string? title = null, string? okText = null)
            => Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });

        public IDisposable Alert(AlertConfig config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            Interlocked.Increment(ref Shown);
            Out.Line("[alert] " + Heading(config.Title, config.Message) + " [" + config.OkText + "]");
            // OnAction runs at once, right after the line is printed; in Acr.UserDialogs it runs
            // only when the user taps the OK button.
            config.OnAction?.Invoke();
            // Disposing this handle does nothing in this stub, whereas in Acr.UserDialogs
            // disposing the returned handle dismisses a dialog that is still showing.
            return new DisposableAction(() => { });
        }

        /// <summary>
        /// The cancel token is ignored here and in the other async dialogs of this stub, unlike
        /// Acr.UserDialogs, which dismisses the dialog and cancels its task when the token is
        /// cancelled.
        /// </summary>
        public Task AlertAsync(string message, string? title = null, string? okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            Alert(config);
            return Task.CompletedTask;
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            _ = ConfirmAndCallBackAsync(config);
            return new DisposableAction(() => { });
        }

        private async Task ConfirmAndCallBackAsync(ConfirmConfig config)
        {
            var ok = await ConfirmAsync(config).ConfigureAwait(false);
            config.OnAction?.Invoke(ok);
        }

        public Task<bool> ConfirmAsync(string message, string? title = null, string? okText = null, string? cancelText = null, CancellationToken? cancelToken = null)
            => ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" }, cancelToken);

        /// <summary>"y", "yes", "ok", "1" or the OK button's text answer yes; anything else (and the end of input) no.</summary>
        public async Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            Interlocked.Increment(ref Shown);
            Out.Line("[confirm] " + Heading(config.Title, config.Message) + " [y = " + config.OkText + " / n = " + config.CancelText + "]");
            Out.Write("confirm? ");
            var answer = (await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false))?.Trim();
            var ok = answer != null
                     && (answer.Equals("y", StringComparison.OrdinalIgnoreCase)
                         || answer.Equals("yes", StringComparison.OrdinalIgnoreCase)
                         || answer.Equals("ok", StringComparison.OrdinalIgnoreCase)
                         || answer == "1"
                         || answer.Equals(config.OkText, StringComparison.OrdinalIgnoreCase));
            Out.Notice("confirm answered " + (ok ? config.OkText : config.CancelText));
            return ok;
        }

        /// <summary>
        /// The typed line is the text (cut to MaxLength, as the input field does); "!cancel" or the end
        /// of input cancels. OnTextChanged sees the text first; text it marks invalid is asked again.
        /// </summary>
        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            Interlocked.Increment(ref Shown);
            var preset = string.IsNullOrEmpty(config.Text) ? string.Empty : " (now: \"" + config.Text + "\")";
            var hint = string.IsNullOrEmpty(config.Placeholder) ? string.Empty : " <" + config.Placeholder + ">";
            Out.Line("[prompt] " + Heading(config.Title, config.Message) + preset + hint + " [type the text = " + config.OkText + " / " + CancelAnswer + " = " + config.CancelText + "]");
            while (true)
            {
                Out.Write("prompt> ");
                var line = await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false);
                if (line == null || line.Trim() == CancelAnswer)
                {
                    var cancelled = new PromptResult(false, config.Text ?? string.Empty);
                    config.OnAction?.Invoke(cancelled);
                    return cancelled;
                }
                if (config.MaxLength is int max && max >= 0 && line.Length > max)
                    line = line.Substring(0, max);
                if (config.OnTextChanged != null)
                {
                    var args = new PromptTextChangedArgs { Value = line, IsValid = true };
                    config.OnTextChanged(args);
                    line = args.Value;
                    if (!args.IsValid)
                    {
                        Out.Notice("prompt: not accepted, type again");
                        continue;
                    }
                }
                var result = new PromptResult(true, line);
                config.OnAction?.Invoke(result);
                return result;
            }
        }

        public void ShowLoading(string? title = null, MaskType? maskType = null)
        {
            Interlocked.Increment(ref Shown);
            Out.Notice("loading" + (string.IsNullOrEmpty(title) ? string.Empty : ": " + title));
        }

        public void HideLoading()
        {
            Out.Notice("loading done");
        }

        /// <summary>
        /// onCancel and cancelText are ignored, so this dialog has no cancel button; in
        /// Acr.UserDialogs a given onCancel adds a cancel button that calls it when tapped.
        /// </summary>
        public IProgressDialog Loading(string? title = null, Action? onCancel = null, string? cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ConsoleProgressDialog(title ?? string.Empty);
            if (show) dialog.Show();
            return dialog;
        }

        /// <summary>
        /// dismissTimer is dropped in this stub, while Acr.UserDialogs uses it as the toast's
        /// display duration.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title));

        public IDisposable Toast(ToastConfig cfg)
        {
            if (cfg == null) throw new ArgumentNullException(nameof(cfg));
            Interlocked.Increment(ref Shown);
            Out.Line("[toast] " + cfg.Message);
            return new DisposableAction(() => { });
        }

        /// <summary>A progress dialog that prints when shown, at each new percentage and when hidden.</summary>
        private sealed class ConsoleProgressDialog : IProgressDialog
        {
            private int percent;

            public ConsoleProgressDialog(string title) { Title = title; }

            public string Title { get; set; }

            public int PercentComplete
            {
                get => percent;
                set
                {
                    if (percent == value) return;
                    percent = value;
                    if (IsShowing) Out.Notice("progress " + Title + ": " + value + "%");
                }
            }

            public bool IsShowing { get; private set; }

            public void Show()
            {
                if (IsShowing) return;
                IsShowing = true;
                Interlocked.Increment(ref Shown);
                Out.Notice("loading" + (string.IsNullOrEmpty(Title) ? string.Empty : ": " + Title));
            }

            public void Hide()
            {
                if (!IsShowing) return;
                IsShowing = false;
                Out.Notice("loading done");
            }

            public void Dispose() => Hide();
        }
    }
}
