/*
 * Dimming test step of the no-DALI-device wizard. The user toggles or dims the light on the active
 * controller, then answers whether dimming worked and, if so, whether the no-device error should
 * be muted. Writes go through value samplers: one for combined levels when the controller supports
 * tunable-white commands, one for the plain light level otherwise. The local _levelData holds the
 * shown values. Light-level and levels events update _levelData and call ResumeWrite, and
 * reconnecting reloads values from the controller. DimmingDetected and WasErrorMuted carry the
 * answers for the wizard after TerminateStep.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.HomeTabs;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class TryDimmingStepViewModel : BaseStepViewModel
    {
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly IBleControllerManager _controllerManager;
        /// <summary>
        /// Only one of the two level samplers is created, chosen by IsTunableWhiteCmdSupported at
        /// construction. The event handlers use the other one being null to ignore events for the
        /// mode not in use.
        /// </summary>
        private readonly ValueSampler<byte> _lightLevelValueSampler;
        private readonly ValueSampler<LevelsData> _levelsValueSampler;
        private readonly ValueSampler<LightCommandExtended> _lightStateValueSampler;
        private TryDimmingStepPhases _tryDimmingStepPhases;

        private ICommand _toggleCommand;
        private ICommand _yesICanDimmCommand;
        private ICommand _noICantDimmCommand;
        private ICommand _noDontMuteCommand;
        private ICommand _yesMuteCommand;

        private LevelsData _levelData;


        public TryDimmingStepViewModel(IBleControllerManager controllerManager, ILocalizationService localizationService, IEventAggregatorComponent eventAggregator) : base(localizationService)
        {


            _eventAggregator = eventAggregator;
            _controllerManager = controllerManager;

            if (ActiveController.IsTunableWhiteCmdSupported)
                _levelsValueSampler = new ValueSampler<LevelsData>(ActiveController.Levels.SetAsync, 2000);

            else
                _lightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 2000);

            _lightStateValueSampler = new ValueSampler<LightCommandExtended>(ActiveController.LightCommand.SetAsync, 2000);
            _levelData = new LevelsData();

            DescriptionMessage = AppResources.TryDimmingStepDescMessage;
            Title = AppResources.TryDimmingStepTitle;
            // Starts in the light-control phase; YesICanDimmCommand later advances to the mute
            // question.
            TryDimmingStepPhases = TryDimmingStepPhases.AskingLightControl;

            // Connection events trigger a reload, and the two change events keep _levelData in
            // step with the controller.
            _eventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnActiveControllerConnectionChanged);
            _eventAggregator.Subscribe<ControllerLightLevelChangedEvent, ControllerLightLevelChangedMessage>(OnControllerLightLevelChanged);
            _eventAggregator.Subscribe<ControllerLevelsChangedEvent, LevelsData>(OnLevelsChanged);
        }

        private async void OnActiveControllerConnectionChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (controllerConnectionStateMessage.ControllerState)
            {
                case ControllerState.Offline:
                    break;

                // Reloading on reconnect makes LightIntensity match the controller again after a
                // drop.
                case ControllerState.Online:
                    await UpdateValuesAsync();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public int LightIntensity
        {
            get => _levelData.LightLevel;
            set
            {
                // Equal values return early, so a binding pushing back the same value sends no
                // write. The int is cast to byte, so values above 255 wrap, e.g. 256 becomes 0.
                if (_levelData.LightLevel == value)
                    return;
                _levelData.LightLevel = (byte)value;
                ChangeLightLevel();
                RaisePropertyChanged(nameof(IsOn));
                RaisePropertyChanged(nameof(IsOff));
            }
        }

        public int TunableWhiteLevel
        {
            get => _levelData.TwLevel;
            set
            {
                var twValue = value;
                if (_levelData.TwLevel == twValue)
                    return;

                // Cast to ushort; the write below always pairs ChangeTw true with light level 255.
                _levelData.TwLevel = (ushort)twValue;

                ChangeTunableWhite();
            }
        }


        private void ChangeLightLevel()
        {

            try
            {
                // With no controller or an offline one, no write is sent, but the local value has
                // already changed.
                if (ActiveController == null || ActiveController.State == ControllerState.Offline)
                    return;

                ApplyCurrentLightLevel();
            }
            catch (Exception e)
            {
                Track.TrackError(e, nameof(ControlTabViewModel), nameof(ChangeLightLevel));
            }
        }

        private async void ApplyCurrentLightLevel()
        {
            try
            {
                if (ActiveController.IsTunableWhiteCmdSupported)
                {
                    // In levels mode a light-level change is sent with ChangeTw false and TwLevel
                    // fixed at 65535, the opposite pairing to ChangeTunableWhite.
                    LevelsData lightLevel = new LevelsData
                    {
                        ChangeTw = false,
                        IsOn = _levelData.IsOn,
                        LightLevel = _levelData.LightLevel,
                        TwLevel = 65535
                    };

                    await _levelsValueSampler.EnqueueWrite(lightLevel);
                }
                else
                {
                    await _lightLevelValueSampler.EnqueueWrite((byte)LightIntensity);
                }
            }
            catch (Exception e)
            {
                Track.TrackError(e, nameof(ControlTabViewModel), nameof(ChangeLightLevel));
            }
        }


        private async void ChangeTunableWhite()
        {
            try
            {
                if (ActiveController == null || ActiveController.State == ControllerState.Offline)
                    return;
                await _levelsValueSampler.EnqueueWrite(new LevelsData
                {
                    ChangeTw = true,
                    IsOn = _levelData.IsOn,
                    LightLevel = 255,
                    TwLevel = _levelData.TwLevel,
                });

            }
            catch (Exception e)
            {
                Track.TrackError(e, nameof(ControlTabViewModel), nameof(ChangeTunableWhite));
            }
        }

        private void OnControllerLightLevelChanged(ControllerLightLevelChangedMessage message)
        {
            // Only handled in plain light-level mode.
            if (_lightLevelValueSampler == null || _lightStateValueSampler == null)
                return;

            // The reported level is stored first, but LightIntensity is announced only when
            // neither sampler has a write pending, so a reported value does not override a level
            // the user has just set. ResumeWrite is called on both samplers after every report.
            _levelData.LightLevel = message.LightLevel;

            if (!_lightLevelValueSampler.IsWritePending && !_lightStateValueSampler.IsWritePending)
            {
                RaisePropertyChanged(nameof(LightIntensity));
            }

            _lightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
        }

        private void OnLevelsChanged(LevelsData levelsData)
        {
            if (_levelsValueSampler == null || _lightStateValueSampler == null)
                return;

            // Replaces the whole _levelData with the received instance. As in the light-level
            // handler, notifications are held back while a levels write is pending.
            _levelData = levelsData;

            if (!_levelsValueSampler.IsWritePending)
            {
                RaisePropertyChanged(nameof(TunableWhiteLevel));
                RaisePropertyChanged(nameof(LightIntensity));
            }

            _levelsValueSampler.ResumeWrite();
        }



        /// <summary>
        /// Reads the full levels in tunable-white mode; in plain mode only LightLevel is replaced,
        /// taken from Item2 of the returned tuple.
        /// </summary>
        private async Task UpdateValuesAsync()
        {
            try
            {
                if (ActiveController.IsTunableWhiteCmdSupported)
                {
                    var (valid, levelData) = await ActiveController.Levels.GetAsync();
                    _levelData = levelData;
                }
                else
                {
                    _levelData.LightLevel = (await ActiveController.LightLevel.GetAsync()).Item2;
                }

                RaisePropertyChanged(nameof(LightIntensity));
            }
            catch (Exception e)
            {
                Track.TrackError(e, nameof(TryDimmingStepViewModel), nameof(UpdateValuesAsync));
            }
        }

        private async void Toggle()
        {

            // Toggle switches between off and a fixed level: any level above 0 becomes 0, and 0
            // becomes 100. Notifications are raised before the write is enqueued.
            _levelData.LightLevel = (byte)(_levelData.LightLevel > 0 ? 0 : 100);
            RaisePropertyChanged(nameof(LightIntensity));
            RaisePropertyChanged(nameof(IsOn));
            RaisePropertyChanged(nameof(IsOff));

            // In levels mode the whole _levelData instance is enqueued, with its current TwLevel
            // and ChangeTw values.
            if (ActiveController.IsTunableWhiteCmdSupported)
                await _levelsValueSampler.EnqueueWrite(_levelData);

            else
                await _lightLevelValueSampler.EnqueueWrite(_levelData.LightLevel);
        }
        /// <summary>
        /// Read through the manager on every access, so it follows whichever controller is
        /// currently active.
        /// </summary>
        private IBleController ActiveController => _controllerManager.ActiveController;


        /// <summary>
        /// Derived from LightIntensity, so code that changes the level must also raise IsOn and
        /// IsOff.
        /// </summary>
        public bool IsOn => LightIntensity > 0;

        public bool IsOff => LightIntensity == 0;

        /// <summary>
        /// Answers the wizard reads when this step completes; both stay false unless a command sets
        /// them.
        /// </summary>
        public bool WasErrorMuted { get; set; }

        public bool DimmingDetected { get; set; }

        public TryDimmingStepPhases TryDimmingStepPhases
        {
            get => _tryDimmingStepPhases;
            set
            {
                _tryDimmingStepPhases = value;
                RaisePropertyChanged(nameof(IsAskingLightControl));
                RaisePropertyChanged(nameof(IsAskingToMuteError));
            }
        }

        public bool IsAskingLightControl => TryDimmingStepPhases == TryDimmingStepPhases.AskingLightControl;
        public bool IsAskingToMuteError => TryDimmingStepPhases == TryDimmingStepPhases.AskingToMuteError;

        public ICommand ToggleCommand => _toggleCommand ?? (_toggleCommand = new Command(Toggle));

        /// <summary>
        /// Yes does not end the step: it records dimming and moves to the mute question, where
        /// either answer ends it.
        /// </summary>
        public ICommand YesICanDimmCommand => _yesICanDimmCommand = _yesICanDimmCommand ?? new Command((() =>
        {
            DimmingDetected = true;
            TryDimmingStepPhases = TryDimmingStepPhases.AskingToMuteError;
        }));

        /// <summary>
        /// No dimming ends the step at once with DimmingDetected false, which leads the wizard to
        /// the wiring check.
        /// </summary>
        public ICommand NoICantDimmCommand => _noICantDimmCommand = _noICantDimmCommand ?? new Command(() =>
        {
            DimmingDetected = false;
            TerminateStep();
        });

        /// <summary>
        /// Declining to mute ends the step with WasErrorMuted still false.
        /// </summary>
        public ICommand NoDontMuteCommand => _noDontMuteCommand = _noDontMuteCommand ?? new Command(TerminateStep);

        public ICommand YesMuteCommand => _yesMuteCommand = _yesMuteCommand ?? new Command(() =>
        {
            WasErrorMuted = true;
            TerminateStep();
        });
    }
}
