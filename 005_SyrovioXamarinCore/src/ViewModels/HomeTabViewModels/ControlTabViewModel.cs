/*
 * Drives a control tab where the user sets a lighting controller's light level, tunable-white
 * level and on/off state, and starts or stops its light regulation. User changes go into a cached
 * LevelsData and are queued through ValueSampler instances built from the active controller's
 * setter delegates. Controller events later overwrite that cache, but they refresh bindings only
 * when no queued write is pending. InitializeSamplers must run before writes or incoming level
 * events have any effect: in the constructor when a controller is already active, or on a
 * connection-state change. Start registers the event handlers, and Loaded and connection changes
 * read fresh values from the controller.
 */
namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Input;

    using MvvmCross.Platform;

    using Syrovio.Xamarin.Core.Common.Contracts;
    using Syrovio.Xamarin.Core.Common.Logging;
    using Syrovio.Xamarin.Core.Common.Utils;
    using Syrovio.Xamarin.Core.Contracts;
    using Syrovio.Xamarin.Core.Events;
    using Syrovio.Xamarin.Core.Messages.CurrentController;
    using Syrovio.Xamarin.Core.Models;
    using Syrovio.Xamarin.Core.Resources;
    using Syrovio.Xamarin.Core.Utils;
    using Syrovio.Xamarin.Core.ViewModels.Common;
    using Syrovio.Xamarin.Core.ViewModels.HomeTedcViewModels;

    using global::Xamarin.Forms;

    using Prism.Events;

    using ControllerState = Syrovio.Xamarin.Core.Contracts.ControllerState;
    using Plugin.Badge.Abstractions;
    using ControllerCommunication.BleParameterHandling;
    using Commands;
    using ControllerCommunication;
    using ControllerCommunication.BleParameters;
    using Controller = ControllerCommunication.Controller;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the <see cref="ControlTabViewModel" />.
    /// </summary>
    [Permission(AppType.Control)]
    public class ControlTabViewModel : ConnectionBaseViewModel
    {
        #region fields
        /// <summary>
        /// Set only for controllers without tunable white; InitializeSamplers does not reassign it
        /// for tunable-white controllers.
        /// </summary>
        private ValueSampler<byte> _lightLevelValueSampler;
        /// <summary>
        /// Set only for tunable-white controllers; it carries light level and tunable-white level
        /// together in one LevelsData write.
        /// </summary>
        private ValueSampler<LevelsData> _levelValueSampler;
        /// <summary>
        /// Built for every controller; it carries Toggle and ActivateLightRegulation requests.
        /// </summary>
        private ValueSampler<LightState> _lightStateValueSampler;
        private bool _isLightSensorEnabled;
        /// <summary>
        /// Cache of the last known or user-set levels that the slider getters read;
        /// UpdateLevelsValueAsync and OnLevelsChanged may replace the whole instance.
        /// </summary>
        private LevelsData _levelData;
        private SliderType currentSliderType;
        #endregion

        #region Constructor
        public ControlTabViewModel()
        {
            Title = AppResources.Control;

            // With no active controller, no samplers exist yet; they are built when a
            // connection-state message arrives.
            if (ActiveController != null)
            {
                InitializeSamplers(ActiveController);
            }
            // Must exist before any binding reads LightIntensity or TunableWhiteLevel, because
            // both dereference it.
            _levelData = new LevelsData();
            EventAggregator.Subscribe<SceneCollectionChangedEvent>(OnSceneCollectionChanged, ThreadOption.UIThread, false);
            // ObservesProperty links the command to ActiveController changes; IsSaveSceneVisible
            // exposes its CanExecute result.
            CreateSceneCommand = Mvx.IocConstruct<CreateSceneCommand>().ObservesProperty(() => ActiveController);

            //init commands
            SetNextControllerCommand = new Command(SetNextController);
            ToggleLightCommand = new Command(ToggleLight);
            TogglePirStateCommand = new Command(TogglePirState);
            GoToControllersListCommand = new Command(() => ShowAsCleanViewModel<AvailableControllerListViewModel>());
            ToggleLightRegulationStateCommand = new Command(ToggleLightRegulationState);
        }

        #endregion
        #region public Properties

        /// <summary>
        /// A controller without tunable white is forced back to the light-level slider, whose
        /// setter already raises every property; otherwise all bindings are refreshed.
        /// </summary>
        public override void OnTwPresentStatusChanged(PcsParameter parameter)
        {
            if (ActiveController == null)
            {
                return;
            }
            if (!ActiveController.HasTunableWhite)
            {
                CurrentSliderType = SliderType.LightLevel;
                return;
            }
            RaiseAllPropertiesChanged();
        }
        /// <inheritdoc/>
        public override void OnLightSensorPresentChanged(PcsParameter obj)
        {
            // IsLightSensorStateShown depends on the sensor presence that the base class tracks,
            // so its binding is refreshed here explicitly.
            base.OnLightSensorPresentChanged(obj);
            RaisePropertyChanged(nameof(IsLightSensorStateShown));
        }

        /// <summary>
        /// Hidden for an offline controller, in demo mode, or in the user app while the regulation
        /// state is still UnknownState; otherwise it follows HasLightSensor.
        /// </summary>
        public bool IsLightSensorStateShown
        {
            get
            {
                if (IsCurrentControllerOffline)
                {
                    return false;
                }

                if (IsDemoMode)
                {
                    return false;
                }

                if (Syrovio.IsUserApp && LightRegulationState == Controller.LightRegulationState.UnknownState)
                {
                    return false;
                }

                return HasLightSensor;
            }
        }
        #endregion

        #region public Commands
        /// <summary>
        /// Alternates between the light-level and temperature sliders through NextControlType.
        /// </summary>
        private void SetNextController()
        {
            CurrentSliderType = NextControlType;
        }

        /// <summary>
        /// Samplers are rebuilt for the controller in the message, and InitializeSamplers throws
        /// ArgumentNullException if that controller is null. The light-level slider is forced
        /// unless the state is NotConnectedResetBomMapping or the active controller has tunable
        /// white; values are then read again.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            InitializeSamplers(controllerConnectionStateMessage.BleController);
            if (controllerConnectionStateMessage.ControllerState != Core.ControllerCommunication.ControllerState.NotConnectedResetBomMapping && !ActiveController.HasTunableWhite)
            {
                CurrentSliderType = SliderType.LightLevel;
            }
            await UpdateValuesAsync();
        }
        public ICommand ToggleLightCommand { get; }
        #endregion
        #region Private Commands
        public ICommand TogglePirStateCommand { get; }
        public ICommand GoToControllersListCommand { get; }
        /// <summary>
        /// A scene change can alter CreateSceneCommand's CanExecute, so every binding is refreshed,
        /// including IsSaveSceneVisible.
        /// </summary>
        private void OnSceneCollectionChanged()
        {
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Builds samplers around the controller's setter delegates. A tunable-white controller
        /// gets only the LevelsData sampler, any other only the byte light-level sampler, and the
        /// level field not chosen keeps whatever it held before. The light-state sampler is built
        /// in both cases.
        /// </summary>
        private void InitializeSamplers(IBleController activeController)
        {
            if (activeController == null)
            {
                throw new ArgumentNullException(nameof(activeController));
            }

            if (activeController.SupportsTunnableWhite)
            {
                _levelValueSampler = new ValueSampler<LevelsData>(activeController.Levels.SetAsync, 500);
            }
            else
            {
                _lightLevelValueSampler = new ValueSampler<byte>(activeController.LightLevel.SetAsync, 500);
            }

            _lightStateValueSampler = new ValueSampler<LightState>(activeController.LightState.SetAsync, 500);
        }

        public bool IsOffline => IsCurrentControllerOffline;

        public bool IsPirEnabled { get { return true; } set { RaisePropertyChanged(); } }


        /// <summary>
        /// The offline check comes first; once online, it reads ActiveController.Type, so a Switch
        /// controller never offers regulation.
        /// </summary>
        public bool IsLightRegulationAvailable => !IsCurrentControllerOffline && ActiveController.Type != ControllerType.Switch;

        public ICommand CreateSceneCommand { get; }
        public ICommand SetNextControllerCommand { get; }
        public ICommand ToggleLightRegulationStateCommand { get; }

        /// <summary>
        /// On a change, the setter stores the value in the cache and queues a write. The int is
        /// cast to byte with no range check, so with a cached 0, setting 256 compares unequal but
        /// stores 0.
        /// </summary>
        public int LightIntensity
        {
            get { return _levelData.LightLevel; }
            set
            {
                if (_levelData.LightLevel == value)
                {
                    return;
                }

                _levelData.LightLevel = (byte)value;
                ChangeLightLevel();
            }
        }

        /// <summary>
        /// Uses the same pattern with a ushort cast. The write goes through the LevelsData sampler,
        /// which only tunable-white controllers get.
        /// </summary>
        public int TunableWhiteLevel
        {
            get { return _levelData.TwLevel; }
            set
            {
                int normalizedValue = value;
                if (_levelData.TwLevel == normalizedValue)
                {
                    return;
                }

                _levelData.TwLevel = (ushort)normalizedValue;
                ChangeTunableWhite();
            }
        }

        /// <summary>
        /// True when no controller is active; otherwise true only for the three DALI types listed.
        /// </summary>
        public bool HasDimming =>
            (ActiveController == null) ||
            (new[]
            {
                ControllerType.Dali,
                ControllerType.DaliBt,
                ControllerType.DaliEcoBt
            }.Contains(ActiveController.Type));

        /// <summary>
        /// Sends the cached light level without changing tunable white. A tunable-white controller
        /// gets a LevelsData with ChangeTw false; any other gets the byte level alone. Outside demo
        /// mode, TwLevel is sent as 65535 instead of the cached value.
        /// </summary>
        private void ApplyCurrentLightLevel()
        {
            if (ActiveController.SupportsTunnableWhite)
            {
                LevelsData levelData = new LevelsData
                {
                    ChangeTw = false,
                    IsOn = _levelData.IsOn,
                    LightLevel = _levelData.LightLevel,
                    TwLevel = IsCurrentDeviceInDemoMode ? _levelData.TwLevel : (ushort)65535
                };

                _levelValueSampler.EnqueueWrite(levelData);
            }
            else
            {
                _lightLevelValueSampler.EnqueueWrite((byte)LightIntensity);
            }
        }

        /// <summary>
        /// Maps the controller's regulation state to a dialog. For the two running states, a
        /// confirmation writes the current light level through ApplyCurrentLightLevel. For the two
        /// suspended states, a confirmation queues ActivateLightRegulation. Every other state,
        /// including unknown values, only shows an alert.
        /// </summary>
        private async void ToggleLightRegulationState()
        {
            switch (LightRegulationState)
            {
                case Controller.LightRegulationState.UnknownState:
                    await UserDialogs.AlertAsync(AppResources.LightRegulationUnknownState);
                    break;
                case Controller.LightRegulationState.DisabledByUser:
                    await UserDialogs.AlertAsync(AppResources.LightRegulationDisabledByUser);
                    break;
                case Controller.LightRegulationState.LightOnAndRunning:
                    if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOnAndRunningDoYouWantToStop))
                    {
                        ApplyCurrentLightLevel();
                    }
                    break;
                case Controller.LightRegulationState.LightOnAndSuspended:
                    if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOnAndSuspendedDoYouWantToStart))
                    {
                        _lightStateValueSampler.EnqueueWrite(LightState.ActivateLightRegulation);
                    }
                    break;
                case Controller.LightRegulationState.LightOffAndRunning:
                    if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOffAndRunningDoYouWantToStop))
                    {
                        ApplyCurrentLightLevel();
                    }
                    break;
                case Controller.LightRegulationState.LightOffAndSuspended:
                    if (await UserDialogs.ConfirmAsync(AppResources.LightRegulationOffAndSuspendedDoYouWantToStart))
                    {
                        _lightStateValueSampler.EnqueueWrite(LightState.ActivateLightRegulation);
                    }
                    break;
                case Controller.LightRegulationState.CalibrationRunning:
                    await UserDialogs.AlertAsync(AppResources.LightRegulationCalibrationRunning);
                    break;
                case Controller.LightRegulationState.Error:
                    await UserDialogs.AlertAsync(AppResources.LightRegulationError);
                    break;
                case Controller.LightRegulationState.PirTestMode:
                    await UserDialogs.AlertAsync(AppResources.PirTestMode);
                    break;
                default:
                    await UserDialogs.AlertAsync(AppResources.LightRegulationUnknownState);
                    break;
            }
        }

        /// <summary>
        /// For online and demo controllers, the regulation status is fetched first, so the
        /// following refresh of all bindings sees it; the levels are read after that. Offline only
        /// refreshes bindings. Any other state throws ArgumentOutOfRangeException to the awaiting
        /// caller.
        /// </summary>
        private async Task UpdateValuesAsync()
        {
            if (CurrentDeviceState == ControllerState.Online || CurrentDeviceState == ControllerState.Demo)
            {
                // Get light regulation state for online and demo controller
                await ActiveController.LiveData.GetParameter(x => x.LightRegulationStatus).GetAsync(false);
            }
            RaiseAllPropertiesChanged();
            switch (CurrentDeviceState)
            {
                case ControllerState.Online:
                case ControllerState.Demo:
                    await UpdateLevelsValueAsync();
                    break;
                case ControllerState.Offline:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A tunable-white controller replaces the whole cache with the fetched LevelsData; any
        /// other updates only its LightLevel. Failures are tracked and swallowed, which leaves the
        /// cache unchanged.
        /// </summary>
        private async Task UpdateLevelsValueAsync()
        {
            try
            {
                if (ActiveController.SupportsTunnableWhite)
                {
                    _levelData = await ActiveController.Levels.GetAsync();
                    RaisePropertyChanged(nameof(TunableWhiteLevel));
                }
                else
                {
                    
                    _levelData.LightLevel = await ActiveController.LightLevel.GetAsync();
                }
                RaisePropertyChanged(nameof(LightIntensity));
            }
            catch (Exception e)
            {
                e.TrackError(nameof(ControlTabViewModel), nameof(UpdateLevelsValueAsync));
            }
        }

        /// <summary>
        /// Fallback range used while no controller is active.
        /// </summary>
        public int MaxTwLevel => ActiveController?.Configuration.MaxTwLevel ?? 6500;
        public int MinTwLevel => ActiveController?.Configuration.MinTwLevel ?? 2700;


        private void TogglePirState()
        {
            IsPirEnabled = !IsPirEnabled;
        }

        /// <summary>
        /// While offline, a change stays only in the cache. Exceptions from queuing are tracked
        /// instead of reaching the binding.
        /// </summary>
        private void ChangeLightLevel()
        {
            try
            {
                if (!IsCurrentControllerOffline)
                {
                    ApplyCurrentLightLevel();
                }
            }

            catch (Exception ex)
            {
                ex.TrackError(nameof(ControlTabViewModel), nameof(ChangeLightLevel));
            }
        }

        /// <summary>
        /// Sends the tunable-white level with ChangeTw true; outside demo mode, LightLevel is sent
        /// as 255 instead of the cached value. This needs the LevelsData sampler, which only
        /// tunable-white controllers get.
        /// </summary>
        private void ChangeTunableWhite()
        {
            try
            {
                if (!IsCurrentControllerOffline)
                {
                    LevelsData levelData = new LevelsData
                    {
                        ChangeTw = true,
                        IsOn = _levelData.IsOn,
                        LightLevel = IsCurrentDeviceInDemoMode ? _levelData.LightLevel : (byte)255,
                        TwLevel = _levelData.TwLevel
                    };

                    _levelValueSampler.EnqueueWrite(levelData);
                }
            }

            catch (Exception ex)
            {
                ex.TrackError(nameof(ControlTabViewModel), nameof(ChangeTunableWhite));
            }
        }

        /// <summary>
        /// Queues a Toggle, not an explicit on or off, so the result depends on the controller's
        /// current state.
        /// </summary>
        private void ToggleLight()
        {
            try
            {
                if (!IsCurrentControllerOffline)
                {
                    _lightStateValueSampler.EnqueueWrite(LightState.Toggle);
                }
            }

            catch (Exception ex)
            {
                ex.TrackError(nameof(ControlTabViewModel), nameof(ToggleLight));
            }
        }
        #endregion
        #region public Methods

        /// <summary>
        /// Registers handlers for level and regulation events; the level handlers ignore events
        /// until their samplers exist.
        /// </summary>
        public override void Start()
        {
            base.Start();

            EventAggregator.Subscribe<ControllerLevelsChangedEvent, LevelsData>(OnLevelsChanged);
            EventAggregator.Subscribe<ControllerLightLevelChangedEvent, ControllerLightLevelChangedMessage>(OnControllerLightLevelChanged);
            EventAggregator.Subscribe<LightRegulationStatusChangedEvent, PcsParameter>((_) => OnLightRegulationStatusChanged());
        }

        /// <summary>
        /// Skips the read when offline; an online or demo controller gets a fresh regulation state
        /// and fresh levels.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            if (!IsOffline)
            {
                await UpdateValuesAsync();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles light-level events for controllers without tunable white. The cache always takes
        /// the reported level. Bindings are refreshed only when neither sampler has a queued write,
        /// so a pending user change is not shown as overwritten. Both samplers are then resumed.
        /// </summary>
        private void OnControllerLightLevelChanged(ControllerLightLevelChangedMessage message)
        {
            if ((_lightLevelValueSampler == null) || (_lightStateValueSampler == null))
            {
                return; // no samplers available when there is no valid controller connection
            }

            _levelData.LightLevel = message.LightLevel;
            if (!_lightLevelValueSampler.IsWritePending && !_lightStateValueSampler.IsWritePending)
            {
                RaisePropertyChanged(nameof(LightIntensity));
            }

            _lightLevelValueSampler.ResumeWrite();
            _lightStateValueSampler.ResumeWrite();
        }

        /// <summary>
        /// Tunable-white counterpart: it replaces the whole cache, refreshes both sliders only if
        /// the level sampler has nothing pending, and resumes only that sampler.
        /// </summary>
        private void OnLevelsChanged(LevelsData levelsData)
        {
            if ((_levelValueSampler == null) || (_lightStateValueSampler == null))
            {
                return; // no samplers available when there is no valid controller connection
            }

            _levelData = levelsData;

            if (!_levelValueSampler.IsWritePending)
            {
                RaisePropertyChanged(nameof(TunableWhiteLevel));
                RaisePropertyChanged(nameof(LightIntensity));
            }

            _levelValueSampler.ResumeWrite();
        }

        /// <summary>
        /// The setter has no equality check, so every assignment raises change notifications for
        /// all properties.
        /// </summary>
        public SliderType CurrentSliderType
        {
            get => currentSliderType;
            set
            {
                currentSliderType = value;
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// TemperatureLevel maps to LightLevel; every other value, including LightLevel, maps to
        /// TemperatureLevel.
        /// </summary>
        public SliderType NextControlType => CurrentSliderType == SliderType.TemperatureLevel ? SliderType.LightLevel : SliderType.TemperatureLevel;

        public bool IsSaveSceneVisible => CreateSceneCommand.CanExecute(null);

        public bool IsTemperatureLevelSliderShown => !IsOffline && CurrentSliderType == SliderType.TemperatureLevel;

        public bool IsLightLevelSliderShown => !IsOffline && CurrentSliderType == SliderType.LightLevel;

        private void OnLightRegulationStatusChanged()
        {
            RaisePropertyChanged(nameof(LightRegulationState));
        }

        /// <summary>
        /// Falls back to UnknownState when no controller is active; OnLightRegulationStatusChanged
        /// refreshes it on status events.
        /// </summary>
        public Controller.LightRegulationState LightRegulationState => ActiveController?.LiveData.LightRegulationStatus ?? Controller.LightRegulationState.UnknownState;
        #endregion
    }
}
