/*
 * Restart step of a troubleshooting wizard that reboots the active controller and finishes once
 * the controller drops and comes back. Pressing restart sets the phase to Restarting and calls
 * RebootAsync. A later Offline connection event moves the phase to Reconnecting, and the next
 * Online event moves it to Reconnected and terminates the step. The user can skip instead, which
 * marks the step skipped and terminates it.
 */
using System;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class RestartStepViewModel : BaseStepViewModel
    {
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly IBleControllerManager _controllerManager;
        private ICommand _restartLuxeyeCommand;
        private ICommand _skipCommand;
        private RestartStepPhases _restartStepPhases;

        public RestartStepViewModel(IEventAggregatorComponent eventAggregator,
            ILocalizationService localizationService,
            IBleControllerManager controllerManager) : base(localizationService)
        {
            this._eventAggregator = eventAggregator;
            this._controllerManager = controllerManager;
            this.RestartStepPhases = RestartStepPhases.AskToRestart;
            Title = AppResources.RestartStepTitle;
            DescriptionMessage = AppResources.RestartStepDescMessage;

            // This subscription is what moves the phase past Restarting; OnCleanUp removes it
            // through UnsubscribeAll.
            eventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(this.OnActiveControllerConnectionChanged);
        }

        /// <summary>
        /// Each event is checked against the current phase, so an Offline before a restart request
        /// or an Online before the drop is ignored; for example, Offline during AskToRestart leaves
        /// the phase unchanged.
        /// </summary>
        private void OnActiveControllerConnectionChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (controllerConnectionStateMessage.ControllerState)
            {
                case Contracts.ControllerState.Offline:
                    if (IsRestartingPhase)
                        RestartStepPhases = RestartStepPhases.Reconnecting;
                    break;
                case Contracts.ControllerState.Online:
                    if (IsReconnectingPhase)
                    {
                        RestartStepPhases = RestartStepPhases.Reconnected;
                        DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToConnect;
                        TerminateStep();
                    }
                    break;
                default:
                    break;
            }
        }

        public bool IsAskToRestartPhase => RestartStepPhases == RestartStepPhases.AskToRestart;
        public bool IsRestartingPhase => RestartStepPhases == RestartStepPhases.Restarting;
        public bool IsReconnectingPhase => RestartStepPhases == RestartStepPhases.Reconnecting;
        public bool IsReconnectedPhase => RestartStepPhases == RestartStepPhases.Reconnected;
        public RestartStepPhases RestartStepPhases
        {
            get { return _restartStepPhases; }
            // One phase change flips two of the four flags, so all four are raised for the
            // bindings.
            set
            {
                _restartStepPhases = value;
                RaisePropertyChanged(() => IsReconnectedPhase);
                RaisePropertyChanged(() => IsReconnectingPhase);
                RaisePropertyChanged(() => IsRestartingPhase);
                RaisePropertyChanged(() => IsAskToRestartPhase);
            }
        }

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
        /// <summary>
        /// Hides an inherited member of the same name, so code holding a BaseStepViewModel
        /// reference sees the base member, not this one.
        /// </summary>
        public bool DaliControllersFoundAfterRestart { get; private set; }
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword

        public ICommand RestartLuxeyeCommand => _restartLuxeyeCommand ?? (_restartLuxeyeCommand = new Command(RestartLuxEyeController));
        public ICommand SkipCommand => _skipCommand ?? (_skipCommand = new Command(Skip));

        private void Skip()
        {
            // Set before TerminateStep so the step already counts as skipped when termination
            // runs.
            Skipped = true;
            TerminateStep();
        }

        private async void RestartLuxEyeController()
        {
            DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToRestart;
            // The phase is set before the reboot is awaited, so an Offline event that arrives
            // during the await is matched in Restarting and advances to Reconnecting.
            RestartStepPhases = RestartStepPhases.Restarting;

            try
            {
                await _controllerManager.ActiveController.RebootAsync();
            }
            catch(Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(RestartLuxEyeController));
                // Reverted only if the phase is still Restarting; if the Offline event has already
                // moved it on, a reboot exception does not undo that.
                if (IsRestartingPhase)
                    RestartStepPhases = RestartStepPhases.AskToRestart;
            }
        }

        public override void OnCleanUp()
        {
            _eventAggregator.UnsubscribeAll();
            base.OnCleanUp();
        }
    }
}
