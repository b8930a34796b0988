/*
 * Restart step of the no-DALI-device wizard, tracked through four phases: asking to restart,
 * restarting, reconnecting and reconnected. The restart command sets the restarting phase and
 * reboots the active controller. Connection-state events then move the phase to reconnecting when
 * the controller goes offline, and to reconnected once it is back online, which ends the step. The
 * skip command ends the step with Skipped set instead. The subscription made in the constructor is
 * dropped in OnCleanUp.
 */
using System;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class RestartStepViewModel : BaseStepViewModel
    {
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly IBleControllerManager _controllerManager;
        private RestartStepPhases _restartStepPhases;

        private ICommand _restartLuxEyeCommand;
        private ICommand _skipCommand;


        public RestartStepViewModel(IEventAggregatorComponent eventAggregator, 
            ILocalizationService localizationService, 
            IBleControllerManager controllerManager): base(localizationService)
        {
            _eventAggregator = eventAggregator;
            _controllerManager = controllerManager;
            RestartStepPhases = RestartStepPhases.AskToRestart;
            DescriptionMessage = AppResources.RestartStepDescMessage;
            Title = AppResources.RestartStepTitle;
            // The phase can only move past restarting through this handler.
            eventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnActiveControllerConnectionChanged);
        }

        private void OnActiveControllerConnectionChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (controllerConnectionStateMessage.ControllerState)
            {
                case ControllerState.Offline:
                    // Phase guards keep transitions in order: Offline counts only while
                    // restarting, Online only while reconnecting. A connection event before the
                    // reboot, or a later Online once reconnected, therefore changes nothing.
                    if (IsRestartingPhase)
                    {
                        RestartStepPhases = RestartStepPhases.Reconnecting;
                    }
                    break;
                case ControllerState.Online:
                    if (IsReconnectingPhase)
                    {
                        RestartStepPhases = RestartStepPhases.Reconnected;
                        DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToConnect;
                        // Restores the wait-to-connect text that replaced it when the reboot
                        // began, then finishes the step.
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


        /// <summary>
        /// All four phase flags are re-notified on every change because each is derived from this
        /// one value.
        /// </summary>
        public RestartStepPhases RestartStepPhases
        {

            get => _restartStepPhases;
            set
            {
                _restartStepPhases = value;
                RaisePropertyChanged(nameof(IsReconnectedPhase));
                RaisePropertyChanged(nameof(IsReconnectingPhase));
                RaisePropertyChanged(nameof(IsRestartingPhase));
                RaisePropertyChanged(nameof(IsAskToRestartPhase));
            }
        }

        public bool DaliControllersFoundAfterRestart { get; private set; }


        public ICommand RestartLuxEyeCommand => _restartLuxEyeCommand =
            _restartLuxEyeCommand ?? new Command(RestartLuxEyeController);

        public ICommand SkipCommand  =>
            _skipCommand = _skipCommand ?? new Command(Skip);

        private void Skip()
        {
            Skipped = true;
            TerminateStep();
        }

        private async void RestartLuxEyeController()
        {
            // The phase is set before the reboot call so the Offline event caused by the reboot is
            // matched by the guard in the connection handler.
            DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToRestart;
            RestartStepPhases = RestartStepPhases.Restarting;
            try
            {
                await _controllerManager.ActiveController.RebootAsync();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, GetType().Name, nameof(RestartLuxEyeController));
                // After a failed reboot the step returns to asking, but only if no connection
                // event has already moved it past restarting.
                if (IsRestartingPhase)
                    RestartStepPhases = RestartStepPhases.AskToRestart;
            }
        }

        /// <summary>
        /// Unsubscribes through this step's event aggregator component so later connection events
        /// no longer change its phase.
        /// </summary>
        public override void OnCleanUp()
        {
            _eventAggregator.UnsubscribeAll();
            base.OnCleanUp();
        }


    }
}
