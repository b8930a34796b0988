/*
 * Dimming test step in which the user drives the active controller's light level, and its tunable
 * white level where supported, then reports whether the light responded. User changes go into a
 * shared LevelsData and are written through ValueSampler instances chosen by the controller's
 * tunable white support. Controller events and reads after reconnecting feed values back into the
 * same LevelsData. The step first asks whether dimming works: yes moves to a mute question, no
 * ends the step, and either mute answer also ends it. The owning wizard then reads DimmingDetected
 * and WasErrorMuted.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class TryDimmingStepViewModel : BaseStepViewModel
    {
        private readonly IEventAggregatorComponent _eventAggregator;
        private readonly IBleControllerManager _controllerManager;
        /// <summary>
        /// Which of _lightLevelValueSampler and _levelsValueSampler exists depends on
        /// SupportsTunnableWhite at construction; the other one stays null.
        /// </summary>
        private readonly ValueSampler<byte> _lightLevelValueSampler;
        private readonly ValueSampler<LevelsData> _levelsValueSampler;
        private readonly ValueSampler<LightState> _lightStateValueSampler;
        private ICommand _toggleCommand;
        private ICommand _yesICanDimmCommand;
        private ICommand _noICantDimmCommand;
        private ICommand _noDontMuteCommand;
        private TryDimmingStepPhases _tryDimmingStepPhases;
        private ICommand _yesMuteCommand;
        /// <summary>
        /// Local copy of the light and tunable white levels; the bound properties read from it, and
        /// user edits and controller events update it.
        /// </summary>
        private LevelsData _levelData;

        public TryDimmingStepViewModel(IBleControllerManager controllerManager,
            ILocalizationService localizationService,
            IEventAggregatorComponent eventAggregator) : base(localizationService)
        {
            _eventAggregator = eventAggregator;
            _controllerManager = controllerManager;
            if (ActiveController.SupportsTunnableWhite)
            {
                _levelsValueSampler = new ValueSampler<LevelsData>(ActiveController.Levels.SetAsync, 500);
            }
            else
            {
                _lightLevelValueSampler = new ValueSampler<byte>(ActiveController.LightLevel.SetAsync, 500);
            }
            _lightStateValueSampler = new ValueSampler<LightState>(ActiveController.LightState.SetAsync, 500);
            _levelData = new LevelsData();
            Title = AppResources.TryDimmingStepTitle;
            DescriptionMessage = AppResources.TryDimmingStepDescMessage;

            TryDimmingStepPhases = TryDimmingStepPhases.AskingLightControl;
            _eventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(
                OnActiveControllerConnectionChanged);
            _eventAggregator.Subscribe<ControllerLightLevelChangedEvent, ControllerLightLevelChangedMessage>(
                OnControllerLightLevelChanged);
            _eventAggregator.Subscribe<ControllerLevelsChangedEvent, LevelsData>(OnLevelsChanged);
        }

        /// <summary>
        /// Offline does nothing; Online and InDemoMode reload the values from the controller; any
        /// other state throws ArgumentOutOfRangeException from this async void handler.
        /// </summary>
        private async void OnActiveControllerConnectionChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            switch (controllerConnectionStateMessage.ControllerState)
            {
                case Contracts.ControllerState.Offline:
                    break;
                case Contracts.ControllerState.Online:
                case Contracts.ControllerState.InDemoMode:
                    await UpdateValuesAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public int LightIntensity
        {
            get
            {
                return _levelData.LightLevel;
            }

            // An equal value returns early with no write and no notifications; otherwise the new
            // level is stored and sent through ChangeLightLevel, and IsOn and IsOff are refreshed
            // because both derive from it.
            set
            {
                if (_levelData.LightLevel == value)
                {
                    return;
                }
                _levelData.LightLevel = (byte) value;
                ChangeLightLevel();
                RaisePropertyChanged(() => IsOn);
                RaisePropertyChanged(() => IsOff);
            }
        }

        public int TunableWhiteLevel
        {
            get
            {
                return _levelData.TwLevel;
            }

            set
            {
                var tunableWhiteLevel = value;
                if (_levelData.TwLevel == tunableWhiteLevel)
                {
                    return;
                }
                _levelData.TwLevel = (ushort) tunableWhiteLevel;
                ChangeTunableWhite();
            }
        }

        /// <summary>
        /// The write is skipped while the controller is missing or offline, but the new value stays
        /// in _levelData; exceptions are tracked, not rethrown.
        /// </summary>
        private void ChangeLightLevel()
        {
            try
            {
                if (ActiveController != null && ActiveController.State != Contracts.ControllerState.Offline)
                {
                    ApplyCurrentLightLevel();
                }
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, "ControlTabViewModel", nameof(ChangeLightLevel));
            }
        }

        private void ApplyCurrentLightLevel()
        {
            // On tunable white controllers the write goes out as a LevelsData with ChangeTw false
            // and a fixed TwLevel, carrying the on state and light level from _levelData;
            // otherwise only the byte level is queued.
            if (ActiveController.SupportsTunnableWhite)
            {
                var levelsData = new LevelsData
                {
                    ChangeTw = false,
                    IsOn = _levelData.IsOn,
                    LightLevel = _levelData.LightLevel,
                    TwLevel = 65535
                };
                _levelsValueSampler.EnqueueWrite(levelsData);

            }
            else
            {
                _lightLevelValueSampler.EnqueueWrite((byte) LightIntensity);
            }
        }

        private void ChangeTunableWhite()
        {
            try
            {
                if (ActiveController != null && ActiveController.State != Contracts.ControllerState.Offline)
                {
                    // Mirrors ApplyCurrentLightLevel: ChangeTw is true and the tunable white level
                    // comes from _levelData, with a fixed LightLevel.
                    var levelsData = new LevelsData
                    {
                        ChangeTw = true,
                        IsOn = _levelData.IsOn,
                        LightLevel = 255,
                        TwLevel = _levelData.TwLevel
                    };
                    _levelsValueSampler.EnqueueWrite(levelsData);
                }
            }
            catch (Exception e)
            {
                Track.TrackError(e, "ControlTabViewModel", nameof(ChangeTunableWhite));
            }
        }

        /// <summary>
        /// The early return keeps this handler inactive whenever _lightLevelValueSampler was not
        /// created, which is the tunable white case.
        /// </summary>
        private void OnControllerLightLevelChanged(ControllerLightLevelChangedMessage message)
        {
            if (_lightLevelValueSampler == null || _lightStateValueSampler == null)
            {
                return;
            }
            _levelData.LightLevel = message.LightLevel;
            // The stored level is updated regardless, but the bound property is raised only while
            // neither sampler has a queued write, so an incoming level does not overwrite the
            // value the user is still sending.
            if (!(_lightLevelValueSampler.IsWritePending || _lightStateValueSampler.IsWritePending))
            {
                RaisePropertyChanged(() => LightIntensity);
            }
            _lightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
        }

        private void OnLevelsChanged(LevelsData levelsData)
        {
            if (_levelsValueSampler == null || _lightStateValueSampler == null)
            {
                return;
            }
            // The incoming LevelsData replaces the local one as a whole, and the bound properties
            // are raised only when _levelsValueSampler has no write pending.
            _levelData = levelsData;
            if (!_levelsValueSampler.IsWritePending)
            {
                RaisePropertyChanged(() => TunableWhiteLevel);
                RaisePropertyChanged(() => LightIntensity);
            }
            _levelsValueSampler.ResumeWrite();
        }

        /// <summary>
        /// Tunable white controllers replace the whole LevelsData from Levels.GetAsync, while
        /// others update only LightLevel; only LightIntensity is raised, and failures are tracked
        /// and swallowed.
        /// </summary>
        private async Task UpdateValuesAsync()
        {
            try
            {
                if (ActiveController.SupportsTunnableWhite)
                {                                        
                    _levelData = await ActiveController.Levels.GetAsync();
                }
                else
                {
                    _levelData.LightLevel = await ActiveController.LightLevel.GetAsync();
                }
                RaisePropertyChanged(() => LightIntensity);
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, nameof(TryDimmingStepViewModel), nameof(UpdateValuesAsync));
            }
        }


        private void Toggle()
        {
            // Any nonzero level becomes 0 and 0 becomes 100, so a level of 40 turns off, and a
            // later toggle turns it on at 100 rather than 40.
            _levelData.LightLevel = (byte) (_levelData.LightLevel > 0 ? 0 : 100);
            RaisePropertyChanged(() => LightIntensity);
            RaisePropertyChanged(() => IsOn);
            RaisePropertyChanged(() => IsOff);
            // The field is set directly instead of through LightIntensity, so ChangeLightLevel
            // does not run and the write is queued here; the tunable white path sends _levelData
            // itself.
            if (ActiveController.SupportsTunnableWhite)
            {
                _levelsValueSampler.EnqueueWrite(_levelData);
            }
            else
            {
                _lightLevelValueSampler.EnqueueWrite(_levelData.LightLevel);
            }
        }

        private IBleController ActiveController => _controllerManager.ActiveController;

        public bool IsOn => LightIntensity > 0;

        public bool IsOff => LightIntensity == 0;

        /// <summary>
        /// Set by YesMuteCommand and read by the owning wizard to decide whether to mute the
        /// DaliShortCut error.
        /// </summary>
        public bool WasErrorMuted { get; set; }
        /// <summary>
        /// Set true only by YesICanDimmCommand; NoICantDimmCommand sets it false before ending the
        /// step.
        /// </summary>
        public bool DimmingDetected { get; set; }
        public TryDimmingStepPhases TryDimmingStepPhases
        {
            get { return _tryDimmingStepPhases; }
            set
            {
                _tryDimmingStepPhases = value;
                RaisePropertyChanged(() => IsAskingLightControl);
                RaisePropertyChanged(() => IsAskingToMuteError);
            }
        }
        public bool IsAskingLightControl => TryDimmingStepPhases == TryDimmingStepPhases.AskingLightControl;
        public bool IsAskingToMuteError => TryDimmingStepPhases == TryDimmingStepPhases.AskingToMuteError;
        public ICommand ToggleCommand => _toggleCommand ?? (_toggleCommand = new Command(Toggle));
        /// <summary>
        /// Does not end the step: it records success and switches to the mute question, which
        /// YesMuteCommand or NoDontMuteCommand answers.
        /// </summary>
        public ICommand YesICanDimmCommand => _yesICanDimmCommand ?? (_yesICanDimmCommand = new Command(() =>
        {
            DimmingDetected = true;
            TryDimmingStepPhases = TryDimmingStepPhases.AskingToMuteError;
        }));
        public ICommand NoICantDimmCommand => _noICantDimmCommand ?? (_noICantDimmCommand = new Command(() =>
        {
            DimmingDetected = false;
            TerminateStep();
        }));

        /// <summary>
        /// Ends the step without setting WasErrorMuted.
        /// </summary>
        public ICommand NoDontMuteCommand => _noDontMuteCommand ?? (_noDontMuteCommand = new Command(TerminateStep));

        /// <summary>
        /// WasErrorMuted is set before TerminateStep so it is already true when the wizard handles
        /// the completed step.
        /// </summary>
        public ICommand YesMuteCommand => _yesMuteCommand ?? (_yesMuteCommand = new Command(() =>
        {
            WasErrorMuted = true;
            TerminateStep();
        }));
    }
}
