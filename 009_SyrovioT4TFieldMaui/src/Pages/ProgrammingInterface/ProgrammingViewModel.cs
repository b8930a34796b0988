/*
 * Runs one NFC operation, supplied by the caller, against a detected tag inside a popup, and
 * reports progress, status text and result dialogs. ApplyPageParameters stores the title, the
 * action delegate, the success text and the operation type. Start then arms tag detection. The
 * reader's TagDetected event drives DeviceDetected, which connects, runs the delegate with the
 * programming service and a cancellation token, disconnects, and then either closes the popup or
 * shows failure text or dialogs, chosen by platform and reader type. The service's ProgressChange
 * feeds ProgressPercentage. Handlers attached in the constructor are removed by Cleanup, and
 * OnClose cancels the running token before closing the popup.
 */
namespace Syrovio.T4TField.Maui.Pages.ProgrammingInterface
{
    using Acr.UserDialogs;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Maui.Views;
    using LocalizationResourceManager.Maui;
    using Microsoft.Maui.ApplicationModel;
    using Microsoft.Maui.Devices;
    using Microsoft.Maui.Storage;
    using Syrovio.T4TField.Maui.Contracts;
    using Syrovio.T4TField.Maui.Enum;
    using Syrovio.T4TField.Maui.Pages.OsrtupProgramming;
    using Syrovio.T4TField.Maui.Resources;
    using Syrovio.T4TFieldBackend;
    using Syrovio.TFTBackend;
    using Syrovio.TFTBackend.BaseTypes.Exceptions;
    using Syrovio.TFTBackend.NfcService.Contracts;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;
    using Syrovio.TFTBackend.ProgrammingService.Contracts;
    using Syrovio.TFTBackend.ProgrammingService;
    using Syrovio.TFTBackend.RestService;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The ProgrammingViewModel class provides the programming interface.
    /// </summary>
    public partial class ProgrammingViewModel : ConnectionBaseViewModel, IPageNavigation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammingViewModel"/> class.
        /// </summary>
        /// <param name="dialog">The dialog service.</param>
        /// <param name="nfcReader">The NFC reader.</param>
        /// <param name="programmingService">The programming service.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="infoUtils">The info utility.</param>
        /// <param name="resourceManager">The resource manager.</param>
        /// <param name="navigationService">The navigation service.</param>
        public ProgrammingViewModel(
            IUserDialogs dialog,
            IExtNfcReader nfcReader,
            IProgrammingService programmingService,
            IPreferences settings,
            IInfoUtils infoUtils,
            ILocalizationResourceManager resourceManager,
            INavigationService navigationService)
            : base(settings, infoUtils, resourceManager)
        {
            this._dialog = dialog;
            this._nfcReader = nfcReader;
            this._programmingService = programmingService;
            this._navigationService = navigationService;
            // This class attaches its handlers only here, once per instance, so after Cleanup this
            // instance gets no tag, adapter or progress events.
            this.ListenToProgrammingServiceEvents();
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets is visible for platform.
        /// </summary>
        public bool IsVisibleForPlatform
        {
            get
            {
                return this.isVisibleForPlatform;
            }

            set
            {
                this.isVisibleForPlatform = value;
                // The name passed here must match the property name exactly, or bound views won't
                // refresh.
                this.OnPropertyChanged("IsVisibleForPlatform");
            }
        }

        /// <summary>
        /// Update visibility flags.
        /// </summary>
        private void InitializeVisibility()
        {
            // An iOS device using its built-in (Mobile) reader gets false, and every other
            // platform and reader combination gets true. Start reads the backing field right after
            // this, so on iOS Mobile it skips DetectTag, and detection is started through
            // StartNfcIos instead.
            if (DeviceInfo.Platform == DevicePlatform.iOS && this._nfcReader.ReaderType == NfcReaderType.Mobile)
            {
                this.IsVisibleForPlatform = false;
            }
            else
            {
                this.IsVisibleForPlatform = true;
            }
        }

        /// <summary>
        /// Listen to programming service events.
        /// </summary>
        private void ListenToProgrammingServiceEvents()
        {
            // Each handler added here has a matching removal in Cleanup. Any handler added here
            // without one stays attached to the reader or service after Cleanup.
            this._nfcReader.TagDetected += this.DeviceDetected;
            this._nfcReader.TagUndetected += this.DeviceUndetected;
            this._nfcReader.AdapterDisconnected += this.ProgrammerDisabled;
            this._nfcReader.AdapterConnected += this.ProgrammeEnabled;
            this._programmingService.ProgressChange += this.ProgressChange;
        }

        /// <summary>
        /// Cleanup method.
        /// </summary>
        /// <returns>A Task, representing the asynchronous operation.</returns>
        public override Task Cleanup()
        {
            // These assignments set the backing fields directly and raise no PropertyChanged, so
            // bound labels keep their old text until the next setter call.
            this.statusText = AppResources.SearchingForDevice;
            this.interruptingNFCText = string.Empty;
            this._nfcReader.TagDetected -= this.DeviceDetected;
            this._nfcReader.TagUndetected -= this.DeviceUndetected;
            this._nfcReader.AdapterDisconnected -= this.ProgrammerDisabled;
            this._nfcReader.AdapterConnected -= this.ProgrammeEnabled;
            this._programmingService.ProgressChange -= this.ProgressChange;

            // The base cleanup runs after this class has detached its own handlers.
            return base.Cleanup();
        }

        /// <summary>
        /// Start on close.
        /// </summary>
        [RelayCommand]
        private void OnClose(Popup popup)
        {
            // A write that is running can't be stopped. The user only gets an alert, and the
            // return skips Cleanup and popup.Close, so the popup stays open. A read, or a write
            // that isn't running, falls through to cancellation.
            if (this._programmingType == ProgrammingType.Write && this._isBusy)
            {
                this._dialog.Alert(
                    AppResources.F_WriteNotStoppable,
                    AppResources.F_DialogProgrammingSuccessfulTitle,
                    null);
                return;
            }
            else
            {
                try
                {
                    // The null-conditional calls cover the case where DeviceDetected's finally has
                    // already disposed the source and set it to null. If Cancel or Dispose throws
                    // ObjectDisposedException, the rest of this try block is skipped, but Cleanup
                    // and Close below still run.
                    this._cancellationToken?.Cancel();
                    this._cancellationToken?.Dispose();
                    this._nfcReader.CancelReaderToken();
                    this._isBusy = false;
                }
                catch (ObjectDisposedException)
                {
                    Logger.Trace("OnCloseButtonCommand: Token Already disposed");
                }
            }

            // Unregister events.
            this.Cleanup();

            // Navigate backwards.
            popup.Close();
        }

        /// <inheritdoc/>
        public override void Start()
        {
            // The base start runs first, then visibility is worked out, because the next steps
            // depend on that flag.
            base.Start();

            this.InitializeVisibility();

            // This source is replaced in DeviceDetected, which makes a new one for each detected
            // tag.
            this._cancellationToken = new CancellationTokenSource();

            // This reads the backing field just set by InitializeVisibility. When it is false, no
            // detection is started here.
            if (this.isVisibleForPlatform)
            {
                this._nfcReader.DetectTag();

                // Read operations show no interruption warning, and every other operation type
                // shows F_InterruptingNFCText.
                if (this._programmingType == ProgrammingType.Read)
                {
                    this.InterruptingNFCText = string.Empty;
                }
                else
                {
                    this.InterruptingNFCText = AppResources.F_InterruptingNFCText;
                }
            }
        }

        /// <summary>
        /// Starts NFC on iOS.
        /// </summary>
        public void StartNfcIos()
        {
            // This is an ordinal comparison against the name of the method behind the delegate.
            // When that method is named ProgramEcg, the OsrtupProgrammingViewModel taken from the
            // container is told it resumed before detection is armed again.
            if (string.Compare(this._programmingAction.Method.Name, "ProgramEcg", StringComparison.Ordinal) == 0)
            {
                IoCProvider.Resolve<OsrtupProgrammingViewModel>().Resumed();
            }

            this._nfcReader.DetectTag();
        }

        /// <summary>
        /// Gets or sets Programming progress percentage (0-1)<br/>
        /// {"0"} => not ready<br/>
        /// {"1"} => Operation successful.
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                return this.progressPercentage;
            }

            set
            {
                // Values above 100 are capped. The field stores a 0–1 fraction for the progress
                // bar, while the text shows the capped percentage. For example, 45 gives 0.45 and
                // "45%", and 150 gives 1 and "100%".
                double localValue = value;
                if (localValue > 100)
                {
                    localValue = 100;
                }

                this.progressPercentage = localValue / 100;
                // Zero shows the blank tabSpace placeholder instead of "0%", which is the state
                // ResetProgressBar relies on.
                if (localValue == 0)
                {
                    this.ProgressStatus = tabSpace;
                }
                else
                {
                    this.ProgressStatus = $"{localValue}%";
                }

                // ProgressStatus has already raised its own change notification through its
                // setter, so only the fraction is announced here.
                this.OnPropertyChanged("ProgressPercentage");
            }
        }

        /// <summary>
        /// Gets or sets programming status string.
        /// </summary>
        public string ProgressStatus
        {
            get
            {
                return this.progressStatus;
            }

            set
            {
                this.progressStatus = value;
                this.OnPropertyChanged("ProgressStatus");
            }
        }

        /// <summary>
        /// Gets programming status string.
        /// </summary>
        public string StatusTextNFC
        {
            get
            {
                return this.statusText;
            }

            private set
            {
                this.statusText = value;
                this.OnPropertyChanged("StatusTextNFC");
            }
        }

        /// <summary>
        /// Gets Interrupting NFC Text.
        /// </summary>
        public string InterruptingNFCText
        {
            get
            {
                return this.interruptingNFCText;
            }

            private set
            {
                this.interruptingNFCText = value;
                this.OnPropertyChanged("InterruptingNFCText");
            }
        }

        /// <summary>
        /// Status change event handling.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">Message string.</param>
        private void StatusChange(object sender, string message)
        {
            this.StatusTextNFC = message;
        }

        /// <summary>
        /// Progress change handling.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="value">Percentage value.</param>
        private void ProgressChange(object sender, int value)
        {
            // The service reports an integer percent, and the setter scales it to a fraction and
            // clamps it.
            this.ProgressPercentage = value;
        }

        /// <summary>
        ///  Event indicating that Adapter is enabled.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ProgrammeEnabled(object sender, EventArgs e)
        {
            // The message type depends on the reader type of the INfcCommunication resolved from
            // the container, not on _nfcReader, and on the result Bluetooth or NFC wording is
            // chosen.
            if (IoCProvider.Resolve<INfcCommunication>().ReaderType == NfcReaderType.Bluetooth)
            {
                this.ShowProgrammerStatusToUser(true, ProgrammerTypeEnum.BL);
            }
            else
            {
                this.ShowProgrammerStatusToUser(true, ProgrammerTypeEnum.NFC);
            }
        }

        /// <summary>
        /// Event indicating that Adapter is disabled.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ProgrammerDisabled(object sender, EventArgs e)
        {
            if (IoCProvider.Resolve<INfcCommunication>().ReaderType == NfcReaderType.Bluetooth)
            {
                this.ShowProgrammerStatusToUser(false, ProgrammerTypeEnum.BL);
            }
            else
            {
                this.ShowProgrammerStatusToUser(false, ProgrammerTypeEnum.NFC);
            }
        }

        /// <summary>
        /// Show enabled/disabled status which has been detected for a programmer.
        /// </summary>
        /// <param name="enabled">The flag determines if operation completed.</param>
        /// <param name="programmerType">The type of programmer.</param>
        private void ShowProgrammerStatusToUser(bool enabled, ProgrammerTypeEnum programmerType)
        {
            // Alerts are shown only on Android. On every other platform this method does nothing
            // for either programmer type.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (programmerType == ProgrammerTypeEnum.NFC)
                {
                    if (enabled)
                    {
                        this._dialog.Alert(AppResources.F_NfcEnable);
                    }
                    else
                    {
                        this._dialog.Alert(AppResources.F_NfcDisabledUserMessage);
                    }
                }
                else if (programmerType == ProgrammerTypeEnum.BL)
                {
                    if (enabled)
                    {
                        this._dialog.Alert(AppResources.AndroidBluetoothEnabled);
                    }
                    else
                    {
                        this._dialog.Alert(AppResources.AndroidBluetoothDisabled);
                    }
                }
            }
        }

        /// <summary>
        /// Event indicating that device has been undetected in communication.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void DeviceUndetected(object sender, EventArgs e)
        {
            // The status is set for every undetect event. Only arguments of exactly type
            // NfcEventArgs are inspected further, because a subclass instance fails this type
            // equality check.
            this.StatusTextNFC = AppResources.F_DeviceUndetected;
            if (e?.GetType() == typeof(NfcEventArgs))
            {
                var args = (NfcEventArgs)e;
                // EcgNotFound only alerts. DeviceNotFound also refreshes the notification area,
                // and any other event type shows no dialog.
                if (args.EventType == NfcEventType.EcgNotFound)
                {
                    this._dialog.Alert(
                        AppResources.F_DialogEcgNotFound,
                        AppResources.F_DialogProgrammingErrorTitle,
                        null);
                }
                else if (args.EventType == NfcEventType.DeviceNotFound)
                {
                    this._dialog.Alert(
                        AppResources.F_DialogDeviceNotFound,
                        AppResources.F_DialogProgrammingErrorTitle,
                        null);

                    this.RefreshNotificationArea();
                }
            }
        }

        /// <summary>
        /// Event indicating that device has been detected in communication.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void DeviceDetected(object sender, EventArgs e)
        {
            // This is an async void handler, so all failures are caught in this method. If they
            // weren't, they would escape to the caller's synchronization context.
            Logger.Trace("ProgrammingViewModel.DeviceDetected");

            // This guards against re-entry: a TagDetected that arrives while an operation is
            // running is ignored. _isBusy is cleared on every path by the finally below.
            if (this._isBusy)
            {
                return;
            }

            try
            {
                // Each detection gets a fresh source, and OnClose cancels this instance while the
                // operation runs.
                this._cancellationToken = new CancellationTokenSource();
                this._isBusy = true;

                // If Connect fails, the else branch at the end resets the bar and shows the
                // undetected text without running the action.
                if (this._nfcReader.Connect())
                {
                    // If OnClose has cancelled the token, this throws OperationCanceledException.
                    // That exception is only logged, and no connection cleanup runs for this early
                    // exit.
                    this._cancellationToken.Token.ThrowIfCancellationRequested();

                    // Set status and start transmission.
                    this.StatusTextNFC = AppResources.F_StartProgramming;
                    bool writeDataIsSuccessful;
                    // The finally disconnects the reader after every outcome of the action: true,
                    // false or an exception. Exceptions then reach the outer catch blocks with the
                    // reader already disconnected.
                    try
                    {
                        writeDataIsSuccessful =
                            await this._programmingAction?.Invoke(this, this._programmingService, this._cancellationToken.Token);
                    }
                    finally
                    {
                        this._nfcReader.Disconnect();
                    }

                    if (writeDataIsSuccessful)
                    {
                        // A successful read through the iOS built-in reader shows a fixed
                        // "Successful" alert, closes the popup and cleans up. It returns early and
                        // skips _textDialogAfterAction, while the outer finally still clears
                        // _isBusy and the token.
                        if (DeviceInfo.Platform == DevicePlatform.iOS && this.GetCurrentNFCInterfaceType() == NfcReaderType.Mobile && this._programmingType == ProgrammingType.Read)
                        {
                            await this._dialog.AlertAsync("Successful", AppResources.F_DialogProgrammingSuccessfulTitle);
                            await this._navigationService.ClosePopupAsync();
                            await this.Cleanup();
                            return;
                        }

                        // A null success text skips the dialog, and closing proceeds immediately.
                        if (this._textDialogAfterAction != null)
                        {
                            await this._dialog.AlertAsync(
                                this._textDialogAfterAction,
                                AppResources.F_DialogProgrammingSuccessfulTitle);
                        }

                        this._isBusy = false;
                        // The popup close is sent to the main thread, because this continuation
                        // after the awaited action isn't guaranteed to run there.
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            // Navigate backwards.
                            await this._navigationService.ClosePopupAsync();
                        });

                        await this.Cleanup();
                    }
                    else
                    {
                        // After a false result on iOS with the built-in reader, the user is
                        // alerted and the popup closes. On other setups the popup stays open with
                        // failure text and a reset bar, so the next TagDetected can retry.
                        if (DeviceInfo.Platform == DevicePlatform.iOS && this.GetCurrentNFCInterfaceType() == NfcReaderType.Mobile)
                        {
                            // Show NFC system UI and hide progress UI.
                            await this._dialog.AlertAsync(new Acr.UserDialogs.AlertConfig().Message = AppResources.F_TagOperationFailed);
                            await this.Cleanup();
                            await this._navigationService.ClosePopupAsync();
                        }
                        else
                        {
                            this.ResetProgressBar();

                            // Show progress UI.
                            this.StatusTextNFC = AppResources.F_TagOperationFailed;
                        }

                        // Bluetooth readers overwrite the status just set with extra guidance
                        // appended, for example "<failed text>. <BL failed text>".
                        if (this._nfcReader.ReaderType == NfcReaderType.Bluetooth)
                        {
                            this.StatusTextNFC = AppResources.F_TagOperationFailed + ". " + AppResources.F_DialogBLOperationFailed;
                        }
                    }
                }
                else
                {
                    // The connection failed: the bar returns to blank and the user sees the
                    // undetected text, and the popup stays open.
                    this.ResetProgressBar();
                    this.StatusTextNFC = AppResources.F_DeviceUndetected;
                }
            }
            catch (RFPasswordFailedException ex)
            {
                // On the iOS built-in reader the session is disconnected again, and the popup is
                // closed after the alert. Elsewhere the failure appears only as status text, and
                // the bar is reset.
                Logger.Trace("RFPasswordFailedException, {0}", ex.Message);

                if (DeviceInfo.Platform == DevicePlatform.iOS && this.GetCurrentNFCInterfaceType() == NfcReaderType.Mobile)
                {
                    this._nfcReader.Disconnect();

                    // Show NFC system UI and hide progress UI.
                    await this._dialog.AlertAsync(new Acr.UserDialogs.AlertConfig().Message = AppResources.F_RFPasswordFailed);
                    await this._navigationService.ClosePopupAsync();
                    await this.Cleanup();
                }
                else
                {
                    // Show progress UI.
                    this.StatusTextNFC = AppResources.F_RFPasswordFailed;
                    this.ResetProgressBar();
                }
            }
            catch (OperationFailedException ex)
            {
                // Only the non-iOS-Mobile path passes ex.ErrorCode to ShowErrorMessage. Neither
                // path here resets the progress bar.
                Logger.Trace("OperationFailedException, {0}", ex.Message);

                if (DeviceInfo.Platform == DevicePlatform.iOS && this.GetCurrentNFCInterfaceType() == NfcReaderType.Mobile)
                {
                    this._nfcReader.Disconnect();

                    // Show NFC system UI and hide progress UI.
                    await this._dialog.AlertAsync(new Acr.UserDialogs.AlertConfig().Message = AppResources.F_TagOperationAborted);
                    await this._navigationService.ClosePopupAsync();
                    await this.Cleanup();
                }
                else
                {
                    // Show progress UI.
                    this.StatusTextNFC = AppResources.F_TagOperationAborted;
                    this.ShowErrorMessage(ex.ErrorCode);
                }
            }
            catch (DeviceNotSupportedException ex)
            {
                // Both branches fall through to the message dialog and Cleanup. On iOS with the
                // built-in reader the popup closes first, and elsewhere only the status text
                // changes.
                Logger.Trace("DeviceNotSupportedException, {0}", ex.Message);

                if (DeviceInfo.Platform == DevicePlatform.iOS && this.GetCurrentNFCInterfaceType() == NfcReaderType.Mobile)
                {
                    this._nfcReader.Disconnect();

                    await this._navigationService.ClosePopupAsync();
                }
                else
                {
                    // Show progress UI.
                    this.StatusTextNFC = AppResources.F_TagOperationAborted;
                }

                if (!string.IsNullOrWhiteSpace(ex.Message))
                {
                    // The cancel button carries the hyperlink label, so choosing it makes
                    // ConfirmAsync return false. That false result is what opens the store page.
                    var confirmActions = new Acr.UserDialogs.ConfirmConfig();
                    confirmActions.SetCancelText(AppResources.HyperlinkDDLabel);
                    confirmActions.Message = ex.Message;

                    if (!(await this._dialog.ConfirmAsync(confirmActions)))
                    {
                        // The path is turned into a full service URL by T4TUrls and opened in the
                        // system-preferred browser.
                        var openIFieldUri = new Uri(T4TUrls.GetT4TServiceUrl("ddstore/#/field"));

                        await Browser.Default.OpenAsync(openIFieldUri, BrowserLaunchMode.SystemPreferred);
                    }
                }

                // Cleanup runs on every DeviceNotSupported path, so this instance stops receiving
                // reader events even when the popup stays open.
                await this.Cleanup();
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation, for example from OnClose, is only logged. The UI is left as is,
                // and the finally resets the busy flag and the token.
                Logger.Trace("OperationCanceledException, {0}", ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Trace("Exception, {0}", ex.Message);

                // Unexpected errors on iOS with the built-in reader end the session with Cleanup.
                // Other setups keep the popup open with failure text.
                if (DeviceInfo.Platform == DevicePlatform.iOS && this.GetCurrentNFCInterfaceType() == NfcReaderType.Mobile)
                {
                    // When the device isn't supported on iOS, only a fixed hint alert is shown and
                    // the popup isn't closed here. Otherwise the popup closes first and the
                    // failure alert follows.
                    if (!this._nfcReader.IsDeviceSupportedOnIos())
                    {
                        // Show NFC system UI and hide progress UI.
                        await this._dialog.AlertAsync(new Acr.UserDialogs.AlertConfig().Message = "Tag not supported, please use BT NFC reader.");
                    }
                    else
                    {
                        await this._navigationService.ClosePopupAsync();
                        // Show NFC system UI and hide progress UI.
                        await this._dialog.AlertAsync(new Acr.UserDialogs.AlertConfig().Message = AppResources.F_TagOperationFailed);
                    }

                    await this.Cleanup();
                }
                else
                {
                    // Show progress UI.
                    this.StatusTextNFC = AppResources.F_TagOperationFailed;
                }

                // Bluetooth readers again replace the status text with the extended failure
                // message.
                if (this._nfcReader.ReaderType == NfcReaderType.Bluetooth)
                {
                    this.StatusTextNFC = AppResources.F_TagOperationFailed + ". " + AppResources.F_DialogBLOperationFailed;
                }

                // The bar is reset on every path of this catch, including after Cleanup on iOS.
                this.ResetProgressBar();
            }
            finally
            {
                // This runs after every path, including the early return on iOS reads. It clears
                // the busy flag so the next TagDetected is accepted, and sets the token to null so
                // OnClose's null-conditional calls skip it.
                this._isBusy = false;

                try
                {
                    this._cancellationToken?.Dispose();
                    this._cancellationToken = null;
                }
                catch (ObjectDisposedException)
                {
                    Logger.Trace("DeviceDetected: Token Already disposed");
                }
            }
        }

        /// <summary>
        /// Show custom error message in popup.
        /// </summary>
        /// <param name="errorCode">The error code for message.</param>
        private void ShowErrorMessage(int errorCode)
        {
            string errorMsg = null;
            // Each listed code picks a localized message, and -20 and -14 both select NoSourceTag.
            // Any unlisted code leaves errorMsg null, so the check below shows no alert.
            switch (errorCode)
            {
                case -11:
                    errorMsg = AppResources.ErrorDeviceNotSupported;
                    break;

                case -10:
                    errorMsg = AppResources.ErrorMasterKeyNotMatching;
                    break;

                case -12:
                    errorMsg = AppResources.ErrorMasterKeyNotSet;
                    break;

                case -20:
                    errorMsg = AppResources.NoSourceTag;
                    break;

                case -21:
                    errorMsg = AppResources.IncompatibleDevices;
                    break;

                case -22:
                    errorMsg = AppResources.DifferentDevice;
                    break;

                case -23:
                    errorMsg = AppResources.DifferentFamilyDevice;
                    break;

                case -13:
                    errorMsg = AppResources.F_TargetDriverLocked;
                    break;

                case -14:
                    errorMsg = AppResources.NoSourceTag;
                    break;
            }

            if (!string.IsNullOrWhiteSpace(errorMsg))
            {
                this._dialog.Alert(
                    errorMsg,
                    AppResources.F_DialogProgrammingErrorTitle,
                    null);
            }
        }

        /**
         * Internal.
         */
        /// <summary>
        /// Reset ProgressBar.
        /// </summary>
        private void ResetProgressBar()
        {
            // Setting zero goes through the setter, which also resets ProgressStatus to the
            // tabSpace placeholder and raises both notifications.
            this.ProgressPercentage = 0;
        }

        /**
         * Interface member implementation.
         */
        /// <summary>
        /// Inherited from IPageNavigation.
        /// Applying parameters to local members.
        /// </summary>
        /// <param name="parameter">Parameter object for programming page.</param>
        public void ApplyPageParameters(object parameter)
        {
            // The parameter must be a ProgrammingParameter. Any other object makes each as cast
            // yield null, and the first member access throws NullReferenceException. Title here is
            // the property generated from the title field.
            this.Title = (parameter as ProgrammingParameter).Title;
            this._programmingAction = (parameter as ProgrammingParameter).ProgrammingAction;
            this._textDialogAfterAction = (parameter as ProgrammingParameter).TextDialogAfterAction;
            this._programmingType = (parameter as ProgrammingParameter).ProgrammingType;
        }

        /// <summary>
        /// The CommunityToolkit source generator turns this field into an observable Title
        /// property, which ApplyPageParameters assigns.
        /// </summary>
        [ObservableProperty]
        public LocalizedString title;

        /// DDC NFC interface type var
        private IExtNfcReader _nfcReader;

        /// Programming service interface type var
        private IProgrammingService _programmingService;

        /// Token for detect the task should be cancelled or not.
        private CancellationTokenSource _cancellationToken;

        /// Flag to indicate if an operation is in progress.
        private bool _isBusy;

        /// Programming function to be executed
        private Func<BaseViewModel, IProgrammingService, CancellationToken, Task<bool>> _programmingAction;

        /// Text shown in dialog after successful action.
        private string _textDialogAfterAction;

        /// Type of programming operation
        private ProgrammingType _programmingType;

        /// status text.
        private string statusText = AppResources.SearchingForDevice;

        /// <summary>
        /// This stays empty for reads and is set to the interruption warning by Start for other
        /// operation types. Cleanup resets it to empty.
        /// </summary>
        private string interruptingNFCText = string.Empty;

        /// <summary>
        /// This blank placeholder is shared by the initial ProgressStatus and by the zero-progress
        /// case in ProgressPercentage.
        /// </summary>
        private static string tabSpace = "   ";

        /// Progress percentage.
        private double progressPercentage;

        /// Progress percentage text.
        private string progressStatus = tabSpace;

        /// Flag to check visibility of page.
        private bool isVisibleForPlatform = true;

        /// DDC dialog service
        private IUserDialogs _dialog;

        /// Navigation service.
        private INavigationService _navigationService;
    }

    /// <summary>
    /// Parameter for programming page view model with transfer data.
    /// </summary>
    public class ProgrammingParameter : BaseViewModelParameter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammingParameter"/> class.
        /// </summary>
        /// <param name="isModal">Value indicating whether the page and its success/failure dialogs should be displayed modally.</param>
        public ProgrammingParameter(bool isModal)
            : base(isModal)
        {
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        public LocalizedString Title
        { get; set; }

        /// <summary>
        /// Gets or sets programming Action
        /// </summary>
        public Func<BaseViewModel, IProgrammingService, CancellationToken, Task<bool>> ProgrammingAction
        { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the Ecgs should be read before programming.
        /// </summary>
        public bool IsReadEcg
        { get; set; }

        /// <summary>
        /// Gets or sets the text which should appear in dialog after successful action.
        /// </summary>
        public string TextDialogAfterAction
        { get; set; }

        /// <summary>
        /// Gets or sets the type of programming operation
        /// </summary>
        public ProgrammingType ProgrammingType
        { get; set; }
    }
}
