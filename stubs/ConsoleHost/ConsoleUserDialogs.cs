// Stand-in for Acr.UserDialogs' Android dialogs (IUserDialogs): alerts, confirms, prompts, action sheets and date
// prompts are shown on the text screen and answered by the next input line; loading, progress and toasts are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace ConsoleHost
{
    public sealed class ConsoleUserDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var dialog = new Dialog(title, message, new[] { okText ?? "Ok" }, 0, false, (index, text) => { });
            DialogScreen.Show(dialog);
            return new Closer(() => DialogScreen.Hide(dialog));
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            Ask<bool>(title, message, new[] { okText ?? "Ok" }, 0, false, cancelToken, (index, text) => true);

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            Ask(title, message, new[] { okText ?? "Ok", cancelText ?? "Cancel" }, 1, false, cancelToken, (index, text) => index == 0);

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) =>
            this.ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText, cancelToken);

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null) =>
            this.PromptAsync(new PromptConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel", Placeholder = placeholder, InputType = inputType }, cancelToken);

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            // Placeholder and InputType of the config are not used here, so no hint is shown and
            // any typed line is accepted, whereas Acr.UserDialogs gives the text field that hint
            // and input type.
            var message = config.Message + (string.IsNullOrEmpty(config.Text) ? string.Empty : $" [{config.Text}]");
            return Ask(config.Title, message, new[] { config.OkText, config.CancelText }, 1, true, cancelToken, (index, text) =>
            {
                var result = new PromptResult(index == 0, index == 0 ? text ?? config.Text ?? string.Empty : config.Text);
                config.OnAction?.Invoke(result);
                return result;
            });
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = new List<ActionSheetOption>();
            if (config.Destructive != null)
                options.Add(config.Destructive);
            options.AddRange(config.Options);
            if (config.Cancel != null)
                options.Add(config.Cancel);
            var dialog = new Dialog(config.Title, config.Message, options.ConvertAll(o => o.Text), config.Cancel != null ? options.Count - 1 : -1, false,
                (index, text) =>
                {
                    if (index >= 0)
                        options[index].Action?.Invoke();
                });
            DialogScreen.Show(dialog);
            return new Closer(() => DialogScreen.Hide(dialog));
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var options = new List<string>();
            if (destructive != null)
                options.Add(destructive);
            options.AddRange(buttons ?? Array.Empty<string>());
            if (cancel != null)
                options.Add(cancel);
            return Ask(title, null, options, cancel != null ? options.Count - 1 : -1, false, cancelToken, (index, text) => index >= 0 ? options[index] : cancel);
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            var selected = config.SelectedDate ?? DateTime.Today;
            return Ask(config.Title, $"Date (yyyy-MM-dd) [{selected:yyyy-MM-dd}]", new[] { config.OkText, config.CancelText }, 1, true, cancelToken, (index, text) =>
            {
                var date = text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var typed) ? typed : selected;
                var result = new DatePromptResult(index == 0, date);
                config.OnAction?.Invoke(result);
                return result;
            });
        }

        /// <summary>
        /// maskType is ignored and nothing is drawn; the screen only records the loading state and
        /// prints a note, whereas Acr.UserDialogs shows a modal loading overlay.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            DialogScreen.Loading(true);
            DialogScreen.Note("loading: " + title);
        }

        public void HideLoading()
        {
            DialogScreen.Loading(false);
            DialogScreen.Note("loading ends");
        }

        /// <summary>
        /// onCancel, cancelText and maskType are dropped, so no cancel button appears and onCancel
        /// is never called, unlike Acr.UserDialogs, which shows a cancel button that calls
        /// onCancel.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog { Title = title };
            if (show)
                dialog.Show();
            return dialog;
        }

        public IProgressDialog Progress(ProgressDialogConfig config) => this.Loading(config.Title, config.OnCancel, config.CancelText, config.AutoShow, config.MaskType);

        /// <summary>
        /// dismissTimer is ignored and the toast is only printed once, whereas Acr.UserDialogs
        /// shows it on screen and removes it when the timer runs out.
        /// </summary>
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            DialogScreen.Note("toast: " + title);
            return new Closer(() => { });
        }

        /// <summary>Shows a dialog and completes with what <paramref name="result"/> makes of the answer; a cancelled token closes it.</summary>
        private static Task<T> Ask<T>(string title, string message, IList<string> options, int cancel, bool takesText, CancellationToken? cancelToken, Func<int, string, T> result)
        {
            var answer = new TaskCompletionSource<T>();
            var dialog = new Dialog(title, message, options, cancel, takesText, (index, text) => answer.TrySetResult(result(index, text)));
            DialogScreen.Show(dialog);
            cancelToken?.Register(() =>
            {
                DialogScreen.Hide(dialog);
                answer.TrySetCanceled();
            });
            return answer.Task;
        }

        private sealed class Closer : IDisposable
        {
            private readonly Action _close;

            public Closer(Action close)
            {
                this._close = close;
            }

            public void Dispose() => this._close();
        }

        /// <summary>A loading or progress overlay: printed when it shows and when it hides.</summary>
        private sealed class ProgressDialog : IProgressDialog
        {
            public string Title { get; set; }

            public bool IsShowing { get; private set; }

            public void Show()
            {
                this.IsShowing = true;
                DialogScreen.Note("loading: " + this.Title);
            }

            public void Hide()
            {
                if (this.IsShowing)
                    DialogScreen.Note("loading ends: " + this.Title);
                this.IsShowing = false;
            }

            public void Dispose() => this.Hide();
        }
    }
}
