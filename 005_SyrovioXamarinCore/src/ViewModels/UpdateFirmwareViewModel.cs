/*
 * Guides a firmware update for the active controller through several view states: firmware info,
 * in progress, finished, broken and offline. Starting an update runs the service's transfer with a
 * cancellation token. Transfer events received through the event aggregator drive the progress and
 * the final state on the UI thread. Losing the connection mid-transfer cancels it and marks it
 * broken, and reconnecting from that state starts the transfer again. Every state change also
 * refreshes the resume text from the service's stored update status.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Plugin.Settings.Abstractions;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    [Permission(AppType.Control)]
    internal class UpdateFirmwareViewModel : ConnectionBaseViewModel
    {
        private readonly IImprovedFirmwareUpdateService _firmwareUpdaterService;
        private readonly IUserDialogs _userDialogs;
        private string _resultMessage;
        private ICommand _startFirmwareUpdateCommand;
        private ICommand _stopFirmwareUpdateCommand;
        private UpdateViewStates _viewStates;

        public UpdateFirmwareViewModel(IImprovedFirmwareUpdateService firmwareUpdaterService, IUserDialogs userDialogs)
        {
            _firmwareUpdaterService = firmwareUpdaterService;
            _userDialogs = userDialogs;
            ViewStates = UpdateViewStates.FirmwareInfo;
            // Subscriptions are made once per instance and dispatched on the UI thread, so the
            // handlers can set bound properties directly.
            EventAggregator.Subscribe<UpdateStartedEvent, PackageTransmissionEventArgs>(OnUpdateStarted, ThreadOption.UIThread, false);
            EventAggregator.Subscribe<UpdateFinishedEvent, PackageTransmissionEventArgs>(OnUpdateFinished, ThreadOption.UIThread, false);
            EventAggregator.Subscribe<ProgressTickEvent, PackageTransmissionEventArgs>(OnTransferProgress, ThreadOption.UIThread, false);
            Title = AppResources.FirmWareUpdate;
        }

        /// <summary>
        /// Holds the token source of the transfer that is currently running, or null. Stop, Cleanup
        /// and a connection loss all cancel through it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #region Properties

        public new Parameter ClassParameter { get { return base.ClassParameter as Parameter; } }

        /// <summary>
        /// Each set re-raises all four state flags. It also starts a resume-status refresh that is
        /// not awaited, so ResumeText may update after the setter has returned.
        /// </summary>
        public UpdateViewStates ViewStates
        {
            get { return _viewStates; }
            private set
            {
                _viewStates = value;
                RaisePropertyChanged(nameof(InProgress));
                RaisePropertyChanged(nameof(ShowFirmwareInfo));
                RaisePropertyChanged(nameof(FinishedUpdating));
                RaisePropertyChanged(nameof(UpdatingBroken));
                UpdateResumeStatusAsync();
            }
        }

        public string ResultMessage
        {
            get { return _resultMessage; }
            set
            {
                _resultMessage = value;
                RaisePropertyChanged(nameof(ResultMessage));
            }
        }
        private double _progress;

        public double Progress
        {
            get { return _progress; }
            private set
            {
                _progress = value;
                // Progress is a fraction, so 0.25 is multiplied to 25 and shown with F's
                // culture-default decimals, for example "25.00%".
                ProgressValueText = string.Format("{0:F}%", _progress*100);
                RaisePropertyChanged(nameof(ProgressValueText));
                RaisePropertyChanged(nameof(Progress));
            }
        }

        public string ProgressValueText
        {
            get; private set;
        }

        public string ProgressDescriptionText { get; private set; }

        public string FirmwareVersionText
        {
            get
            {
                return string.Format("{0} {1}\n{2} {3}", AppResources.CurrentFirmwareVersion, CurrentControllerInfo?.FwVersion, AppResources.NewFirmwareVersion, _firmwareUpdaterService.NewVersion.ToString(3));
            }
        }

        public string ResumeText { get; private set; }
        public bool UpdatingBroken => ViewStates == UpdateViewStates.Broken;

        public bool InProgress => ViewStates == UpdateViewStates.InProgress;

        public bool ShowFirmwareInfo => ViewStates == UpdateViewStates.FirmwareInfo;

        public bool FinishedUpdating => ViewStates == UpdateViewStates.FinishedUpdating;

        #endregion

        #region Commands

        public ICommand StopFirmwareUpdateCommand
        {
            get { return _stopFirmwareUpdateCommand ?? (_stopFirmwareUpdateCommand = new Command(StopFirmwareUpdate)); }
        }

        /// <summary>
        /// Cancels the running transfer and publishes UpdateCanceledEvent. It then keeps a loading
        /// indicator up for one second and reloads the resume status. The state returns to
        /// FirmwareInfo after the finally block, so it is reset even when an exception was logged.
        /// </summary>
        private async void StopFirmwareUpdate()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
                EventAggregator.Publish<UpdateCanceledEvent>();
                _userDialogs.ShowLoading();
                await Task.Delay(TimeSpan.FromSeconds(1));
                await UpdateResumeStatusAsync();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(StopFirmwareUpdate), ex);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
            ViewStates = UpdateViewStates.FirmwareInfo;
        }

        public ICommand StartFirmwareUpdateCommand
        {
            get
            {
                return _startFirmwareUpdateCommand ??
                       (_startFirmwareUpdateCommand = new Command(StartFirmwareUpdate, NeedUpdate));
            }
        }

        /// <summary>
        /// Also serves as the CanExecute of StartFirmwareUpdateCommand, so the start button follows
        /// the service's IsUpdateAllowed answer.
        /// </summary>
        private bool NeedUpdate()
        {
            return _firmwareUpdaterService.IsUpdateAllowed();
        }

        /// <summary>
        /// The new token source is stored in the field before the transfer starts, so Stop or a
        /// disconnect can cancel it. Cancellation ends silently and leaves the state to whichever
        /// path cancelled. Any other failure shows the transmission error and switches to
        /// FinishedUpdating.
        /// </summary>
        private async void StartFirmwareUpdate()
        {
            CancellationTokenSource cancellationTokenSource = null;
            try
            {
                cancellationTokenSource = new CancellationTokenSource();
                _cancellationTokenSource = cancellationTokenSource;
                ViewStates = UpdateViewStates.InProgress;
                await _firmwareUpdaterService.BeginOrResumeFirmwareTransferAsync(cancellationTokenSource.Token);
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(UpdateFirmwareViewModel), nameof(StartFirmwareUpdate));
                ResultMessage = AppResources.FwTransmissionError;
                ViewStates = UpdateViewStates.FinishedUpdating;
            }
            finally
            {
                cancellationTokenSource?.Dispose();
                // Clears the field only if no newer transfer has replaced it in the meantime, so a
                // restarted transfer keeps its own cancellable token.
                if (_cancellationTokenSource == cancellationTokenSource)
                {
                    _cancellationTokenSource = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Both outcomes end in FinishedUpdating. Only the result message and the log line depend
        /// on TransmissionError.
        /// </summary>
        private void OnUpdateFinished(PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            ViewStates = UpdateViewStates.FinishedUpdating;
            if (packageTransmissionEventArgs.TransmissionError == TransmissionError.Error)
            {
                ResultMessage = AppResources.FwTransmissionError;
                Logger.Current.Debug("FirmWare transmission ERROR!!!");
            }
            else
            {
                Logger.Current.Debug("FirmWare transmission OK!");
                ResultMessage = AppResources.FirmwareTransmissionSuccessful;
                ViewStates = UpdateViewStates.FinishedUpdating;
            }
        }

        private void OnTransferProgress(PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            // For example, 300 transmitted out of a DataSize of 1200 gives 0.25. A DataSize of
            // zero yields NaN or infinity from floating-point division rather than an exception.
            Progress = (double)packageTransmissionEventArgs.TotalDataTransmitted /
                       (double)packageTransmissionEventArgs.DataSize;
        }

        private void OnUpdateStarted(PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            ViewStates = UpdateViewStates.InProgress;
        }

        public override Task Cleanup()
        {
            _cancellationTokenSource?.Cancel();
            return base.Cleanup();
        }

        /// <summary>
        /// Switches on CurrentDeviceState after the base handler has processed the message. States
        /// other than Offline and Online leave the view unchanged.
        /// </summary>
        protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            switch (CurrentDeviceState)
            {
                case ControllerState.Offline:
                    // A connection loss mid-transfer cancels the transfer and marks it Broken, so
                    // the Online case below can start it again.
                    if (ViewStates == UpdateViewStates.InProgress)
                    {
                        _cancellationTokenSource?.Cancel();
                        ViewStates = UpdateViewStates.Broken;
                    }
                    else
                    {
                        ViewStates = UpdateViewStates.Offline;
                    }
                    break;
                case ControllerState.Online:
                    if (ViewStates == UpdateViewStates.Broken)
                    {
                        StartFirmwareUpdate();
                    }
                    else if (!_firmwareUpdaterService.IsUpdateAllowed())
                    {
                        // If no update is allowed after reconnecting, this calls Cancel instead of
                        // showing the firmware info.
                        Cancel();
                    }
                    else
                    {
                        ViewStates = UpdateViewStates.FirmwareInfo;
                    }
                    break;
            }
        }
        public override async void Loaded()
        {
            base.Loaded();
            // A missing parameter counts as false, so the update starts automatically only when
            // the caller asked for it.
            if (ClassParameter?.ShouldStartUpdateImmediately ?? false)
            {
                StartFirmwareUpdate();
            }
            else await UpdateResumeStatusAsync();
        }

        private async Task UpdateResumeStatusAsync()
        {
            var result = await _firmwareUpdaterService.CheckFirmwareUpdateStatusAsync(true);
            // Shows the stored status only when it exceeds 0.1. For example, 37.5 is formatted as
            // "37.50" into FirmWareResumeStatus, while 0 leaves the text empty.
            ResumeText = result > 0.1f ? string.Format(AppResources.FirmWareResumeStatus, result.ToString("F")) : string.Empty;
            RaisePropertyChanged(nameof(ResumeText));
        }

        /// <summary>
        /// Navigation parameter. Setting ShouldStartUpdateImmediately makes Loaded begin the
        /// transfer without user input.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter() : base(true)
            {
            }

            public bool ShouldStartUpdateImmediately { get; set; }
        }
    }
}
