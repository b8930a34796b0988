// Stand-in for Acr.UserDialogs (IUserDialogs): the dialogs the code opens. The host sets UserDialogs.Instance
// to an implementation that shows them (the phone's dialogs are not here).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        IDisposable ActionSheet(ActionSheetConfig config);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(ProgressDialogConfig config);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Alert(AlertConfig config) => this.Alert(config.Message, config.Title, config.OkText);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) => this.AlertAsync(config.Message, config.Title, config.OkText, cancelToken);
    }

    /// <summary>
    /// Instance is just null until set in this stub, whereas the library's getter throws when no
    /// instance has been set.
    /// </summary>
    public static class UserDialogs
    {
        /// <summary>The dialogs of the platform; set by the host at start.</summary>
        public static IUserDialogs Instance { get; set; }
    }
}
