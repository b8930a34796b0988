/*
 * Wraps one BLE lighting controller. It owns the parameters, managers and characteristic handlers
 * that read and write the controller's settings, and it exposes feature flags that the app
 * configuration service answers. The constructor only resolves services, builds the parameter
 * factory around the device and seeds ControllerInfo. PostConstructorInit must run next, because
 * most members read the objects it creates and are null until then. Action commands are one-shot
 * writes of true to a command parameter. Device notifications are republished as events through
 * the event aggregator. SetControllerInfo merges stored controller data into the live
 * ControllerInfo without overwriting values with blanks.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Swarm;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Workaround;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public partial class BleController : IBleController
    {
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        private readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// Bound to the BLE device in the constructor; every parameter, page, manager and the
        /// configuration proxy below is created through this factory, so they all talk to the same
        /// device.
        /// </summary>
        protected readonly IParameterFactory _parameterFactory;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly IDevice _bleDevice;
        private readonly IAppConfigurationService _appConfigurationService;

        /// <summary>
        /// Created in InitializePcsParameters, so they stay null until PostConstructorInit has run.
        /// </summary>
        private PcsParameter<bool> _isFactoryNew;
        private PcsParameter<bool> _isInNetwork;

        /// <summary>
        /// Each page is replaced by the object returned from its own GetDataSource in
        /// LoadGroupingConfigurationParametersAsync, so a reference taken before a reload can point
        /// at a stale page.
        /// </summary>
        private LiveDataPageParameter LiveDataPage { get; set; }
        private ConfigurationByteParametersPage ConfigurationByteParametersPage { get; set; }
        private Configuration2ByteParametersPage Configuration2ByteParametersPage { get; set; }
        private ConfigurationExtendedParametersPage ConfigurationExtendedParametersPage { get; set; }
        private SwarmConfigurationBulk SwarmConfiguration { get; set; }

        /// <summary>
        /// Created in InitializePcsParameters and null before PostConstructorInit; GroupsManager is
        /// built on top of EcgDevicesManager and shares it.
        /// </summary>
        public LightStatusGroups LightStatusGroups { get; set; }
        public FieldDeviceManager EcgDevicesManager { get; set; }
        public GroupManager GroupsManager { get; set; }
        public DeviceGroupManager DeviceGroup { get; set; }
        public InputDevicesManager InpDevicesManager { get; set; }
        public HclCurvesTimersManager HclManager { get; set; }
        public TimersManager TimsManager { get; set; }
        public RtcTime RtcManager { get; set; }

        /// <summary>
        /// Each flag asks the app configuration service on every read; nothing is cached, so the
        /// answer follows whatever feature set the service holds at that moment.
        /// </summary>
        public bool IsOnOffCmdSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.OnOff); } }

        public bool IsDimmingCmdSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Dimming); } }

        public bool IsTunableWhiteCmdSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.TunableWhite); } }

        public bool IsGroupingSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Grouping); } }

        public bool IsDaliParametersSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.DaliParameters); } }

        public bool IsStoreLrSetPointViaDedicatedCommandSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.StoreLrSetPointViaDedicatedCommand); } }

        public bool IsIntegratedInputDeviceAdvancedConfigurationSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.IntegratedInputDeviceAdvancedConfiguration); } }

        public bool IsFastReadSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.FastRead); } }

        public bool IsRtcSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Rtc); } }

        public bool IsHclSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Hcl); } }

        public bool IsTimerSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Timer); } }

        public bool IsInputDeviceListSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.InputDeviceList); } }

        public bool IsSwarmSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Swarm); } }

        public bool IsUpdateSlowSpeedSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.SlowSpeedUpdateType); } }

        public bool IsUpdateFastSpeedSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.FastSpeedUpdateType); } }

        public bool IsUpdateHiSpeedSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.HiSpeedUpdateType); } }

        public bool IsUpdateHiSpeedWithFwTypeSupported { get { return _appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.HiSpeedWithFwTypeUpdateType); } }

        /// <summary>
        /// True when the app has any one of the three upgrade features, whatever the controller
        /// supports.
        /// </summary>
        public bool IsFwUpgradeSupportedByApp => _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.FwUpgrade) || _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.FwUpgradeAllGreaterVersions) || _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.FwUpgradeAnyVersion);

        /// <summary>
        /// Needs the FwUpgrade app feature plus either an Upgradable controller, or a controller
        /// with special permissions when the app also has FwUpgradeAllGreaterVersions. For example,
        /// FwUpgrade on with only UpgradableSpecialPermissions gives false unless
        /// FwUpgradeAllGreaterVersions is also on.
        /// </summary>
        public bool IsAppSupportedFwUpgrade => _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.FwUpgrade) && (_appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.Upgradable) || (_appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.UpgradableSpecialPermissions) && _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.FwUpgradeAllGreaterVersions)));

        public bool IsAppSupportedFwUpgradeAnyVersion => _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.FwUpgradeAnyVersion);

        /// <summary>
        /// Needs both the controller's input device list and the app's input device menu; unlike
        /// the timer submenu flag below, the HCL and input device flags also check the controller.
        /// </summary>
        public bool IsAppShowedInputDevice => IsInputDeviceListSupported && _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainInputDeviceMenu);

        public bool IsAppShowedConfHcl => IsHclSupported && _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfHcl);

        public bool IsAppShowedConfTimer => _appConfigurationService.IsAppFeatureSupported(AppFeaturesType.SubMenuCurrConfTimer);

        /// <summary>
        /// Short-circuits to false when the controller lacks the ControllerState feature, so the
        /// managers are only touched when it is supported. Otherwise the controller is busy when
        /// grouping is in any state other than not-active or active, or when the HCL state reports
        /// ControllerBusy.
        /// </summary>
        public bool ControllerIsBusy =>
            IsSupportedByController(ControllerFeaturesType.ControllerState) && ((EcgDevicesManager.GroupingStateMachine != ControllerStateMachine.GroupingNotActive &&
            EcgDevicesManager.GroupingStateMachine != ControllerStateMachine.GroupingActive) || LiveData.ControllerHclState.GetControllerStatus() == ControllerCommunicationState.ControllerBusy);

        public bool HasAnyTunableWhiteBallast => LiveData.TwPresent == TwPresent.Yes;

        public bool IsAddressingRunning => LiveData.AddressingState == AddressingState.Running;

        public bool IsGroupingEnabled => LiveData.GroupingState == GroupingState.Enabled;

        /// <summary>
        /// True when at least one HCL curve is enabled; an empty curve list gives false.
        /// </summary>
        public bool IsHclEnabled => HclManager.HclCurves.FirstOrDefault(x => x.Enabled) != null;

        public ControllerStateMachine StateMachine => EcgDevicesManager.GroupingStateMachine;

        /// <summary>
        /// Recomputed on every read; see HclGetState for how the state is chosen and why it never
        /// throws.
        /// </summary>
        public HclStates HclState => HclGetState();

        public bool IsAnUnstableFwToUpdate
        {
            get
            {
                // A null or 0.0.0 version is treated as not yet known and never counts as
                // unstable.
                if (FwVersion == null || FwVersion == new Version(0, 0, 0))
                    return false;

                // Inclusive range on both ends: 4.1.13 and 4.2.0 return true, 4.1.12 and 4.2.1
                // return false.
                return FwVersion >= new Version(4, 1, 13) && FwVersion <= new Version(4, 2, 0);
            }
        }

        public ForceUpgradeStates ForceUpgradeState { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for a null device. Demo mode is detected from the device
        /// type, and the light regulation event subscription is set up here, so every published
        /// LightRegulationStatusChangedEvent calls OnLightRegulationStatusChanged on this instance.
        /// </summary>
        public BleController(IDevice bleDevice)
        {
            if (bleDevice == null)
            {
                throw new ArgumentNullException(nameof(bleDevice));
            }

            Logger.Current.Debug("Init BleController");

            _eventAggregator = ServiceUtils.GetService<IEventAggregator>();
            _knownControllersDataStore = ServiceUtils.GetService<IKnownControllersDataStore>();
            _configurationDataStore = ServiceUtils.GetService<IConfigurationDataStore>();
            _appConfigurationService = ServiceUtils.GetService<IAppConfigurationService>();
            _bleDevice = bleDevice;

            var id = bleDevice.Id;
            // Falls back to an empty string when the device has no display name.
            var name = DeviceUtils.DisplayName(bleDevice) ?? string.Empty;
            ControllerTypes type = DeviceUtils.GetControllerType(bleDevice);

            // Fixed for the life of the object; State and the name handling below both branch on
            // it.
            IsDemoModeEnabled = bleDevice is ControllerMock;

            _parameterFactory = new ParameterFactory(bleDevice);

            ControllerInfo = new ControllerInfo(_parameterFactory)
            {
                Id = id,
                Type = type
            };

            // Only in demo mode is the display name copied into ControllerInfo here; for a real
            // device the name computed above is not stored by the constructor.
            if (IsDemoModeEnabled)
            {
                ControllerInfo.Name = name;
            }

            _eventAggregator.GetEvent<LightRegulationStatusChangedEvent>().Subscribe(e => { OnLightRegulationStatusChanged(); });
        }

        // Determine if a given controller feature is supported by the connected controller.
        // Args:
        //     ctrlFeatType (ControllerFeaturesType)
        //         Cotroller feature type that should be controlled.
        // Returns:
        //     bool : True if support's available.
        public bool IsSupportedByController(ControllerFeaturesType ctrlFeatType)
        {
            return _appConfigurationService.IsControllerFeatureSupported(ctrlFeatType);
        }

        // Determine if a given controller feature is supported by the application.
        // Args:
        //     appFeatType (AppFeaturesType)
        //         Application feature type that should be controlled.
        // Returns:
        //     bool : True if support's available.
        public bool IsSupportedByApp(AppFeaturesType appFeatType)
        {
            return _appConfigurationService.IsAppFeatureSupported(appFeatType);
        }

        /// <summary>
        /// Returns Disabled when the controller lacks HCL. Otherwise it reads the foreground state
        /// of all groups and lets the firmware workaround decide, from that state, the HCL curves
        /// and the firmware version, whether HCL counts as enabled. An enabled HCL is
        /// EnabledAndRunning when the foreground state is Run and EnabledAndSuspended for any other
        /// state. Any exception, for example from LiveData or HclManager not yet being created, is
        /// logged and turned into UnknownState.
        /// </summary>
        private HclStates HclGetState(bool forceUpdate = false)
        {
            try
            {
                if (this == null)
                {
                    return HclStates.UnknownState;
                }

                if (!IsHclSupported)
                {
                    return HclStates.Disabled;
                }

                HclForegroundState foregroundState = LiveData.ControllerHclState.GetHclForegroundGroupState(GroupIdType.GroupIdAll);
                if (!WorkaroundFw.HclManager_IsHclEnabled(foregroundState, HclManager, FwVersion))
                {
                    return HclStates.Disabled;
                }

                return foregroundState == HclForegroundState.Run ? HclStates.EnabledAndRunning : HclStates.EnabledAndSuspended;
            }
            catch (Exception e)
            {
                Logger.Current.Exception("HclGetState", e);
                return HclStates.UnknownState;
            }
        }

        // Init parameters.
        public void PostConstructorInit()
        {
            InitializePcsParameters();

            LoadControllerFeaturesSupported();

            // Preset configurations are keyed by controller type and firmware version as they
            // stand at this point.
            _configurationDataStore.CreatePresetConfigurations(Type, FwVersion);

            InitializeBleCharacteristicsHandlers();
        }

        private void InitializePcsParameters()
        {
            // LiveData is created first; ControllerIsBusy, HclGetState and the other
            // LiveData-based flags read it.
            LiveData = new LiveData(_parameterFactory);

            PresentationMode = _parameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.PresentationMode);
            ErrorMuteFlags = _parameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.ErrorFilter);

            ConfigurationByteParametersPage = ParameterFactory.CreateConfigurationByteParametersPage();
            Configuration2ByteParametersPage = ParameterFactory.CreateConfiguration2ByteParametersPage();
            ConfigurationExtendedParametersPage = ParameterFactory.CreateConfigurationExtendedParametersPage();

            LightStatusGroups = ParameterFactory.CreateLightStatusGroups();
            // Must precede GroupsManager, which receives this instance in its constructor.
            EcgDevicesManager = ParameterFactory.CreateEcgDevicesManager(this);
            GroupsManager = new GroupManager(this, EcgDevicesManager, ParameterFactory);
            // The input device manager depends on the controller type, so Type must already be set
            // in ControllerInfo.
            InpDevicesManager = ParameterFactory.CreateInpDevicesManager(Type);
            HclManager = ParameterFactory.CreateHclCurvesTimersManager();
            TimsManager = ParameterFactory.CreateTimersManager();
            RtcManager = ParameterFactory.CreateRtcTime();
            DeviceGroup = new DeviceGroupManager();

            LiveDataPage = ParameterFactory.CreateLiveDataPage();

            SwarmConfiguration = ParameterFactory.CreateSwarmConfigurationPage();
            _isFactoryNew = _parameterFactory.CreateParameter<bool>(ControllerInfoPropertyIds.FactoryNewState);
            _isInNetwork = _parameterFactory.CreateParameter<bool>(ControllerInfoPropertyIds.IsInNetwork);

            // The proxy captures Type and FwVersion at creation; a firmware version learned later
            // is not seen by it unless the proxy is rebuilt.
            Configuration = new ConfigurationParametersProxy(_parameterFactory, Type, FwVersion);
        }

        private void InitializeBleCharacteristicsHandlers()
        {
            // Whether the light handlers use notifications depends on the NewBTLightService
            // feature.
            bool supportsNotifications = IsSupportedByController(ControllerFeaturesType.NewBTLightService);

            bool supportsLightCommandResponse = IsSupportedByController(ControllerFeaturesType.LightCommandFullyImplemented);
            LightCommand = new LightStateCharacteristicHandler(this, supportsNotifications, supportsLightCommandResponse);

            // Exactly one of Levels and LightLevel is created and the other stays null, so
            // StopNotifications must make the same choice with the same flag.
            if (IsTunableWhiteCmdSupported)
            {
                Levels = new LevelCharacteristicHandler(this, LevelNotificationCallback);
            }
            else
            {
                LightLevel = new LightLevelCharacteristicHandler(this, supportsNotifications, LightLevelNotificationCallback);
            }

            IdentifyV2 = new IdentifyV2CharacteristicHandler(_bleDevice, Type, IdentifyV2NotificationCallback);
            ChangeNotification = new ConfigurationNotificationCharacteristicHandler(_bleDevice, PropertyShortNotificationCallback);
        }

        /// <summary>
        /// Every action command is sent by creating a bool parameter for the command id with value
        /// true and writing it; any write failure propagates to the caller.
        /// </summary>
        public async Task SendCommandAsync(Enum command)
        {
            await _parameterFactory.CreateParameter<bool>(command, true).SetAsync();
        }

        public Task RebootAsync()
        {
            return SendCommandAsync(ControllerActionStatePropertyIds.Reboot);
        }

        public Task StartCalibrationAsync()
        {
            return SendCommandAsync(ControllerActionStatePropertyIds.StartCalibration);
        }

        public Task StartPirTestAsync()
        {
            return SendCommandAsync(ControllerActionStatePropertyIds.StartPirTest);
        }

        public async Task StopPirTestAsync()
        {
            var watch = Stopwatch.StartNew();
            try
            {
                await SendCommandAsync(ControllerActionStatePropertyIds.StopPirTest);
            }
            finally
            {
                watch.Stop();
                // Runs in finally, so the elapsed time is logged even when sending fails; the
                // empty Type array selects the parameterless overload.
                MethodTimeLogger.Log(typeof(BleController).GetMethod(nameof(StopPirTestAsync), new Type[] { }), watch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Returns true whenever the send completes; a failure surfaces as an exception, never as
        /// false.
        /// </summary>
        public async Task<bool> SaveCurrentRegulationPointAsync()
        {
            await SendCommandAsync(ControllerActionStatePropertyIds.SaveCurrentRegulationPoint);
            return true;
        }

        public Task ResetControllerToFactoryDefaults()
        {
            return SendCommandAsync(ControllerActionStatePropertyIds.ResetToFactoryDefaults);
        }

        public Task ResetInputDevices()
        {
            return SendCommandAsync(ControllerActionStatePropertyIds.ResetInputDevices);
        }

        private void LevelNotificationCallback(LevelsData levelsData)
        {
            // Tunable white level notifications are forwarded unchanged to event subscribers.
            _eventAggregator.GetEvent<ControllerLevelsChangedEvent>().Publish(levelsData);
        }

        public Guid Id => ControllerInfo.Id;

        public string Name => ControllerInfo.Name;

        public string UserName => ControllerInfo.UserName;

        public string SerialNumber => ControllerInfo.SerialNumber;

        public ControllerTypes Type => ControllerInfo.Type;

        /// <summary>
        /// Read from the firmware version parameter on every access; IsAnUnstableFwToUpdate handles
        /// the null and 0.0.0 cases.
        /// </summary>
        public Version FwVersion => ControllerInfo.GetVersionParameter(set => set.FwVersion).Version;

        public IDevice BleDevice => _bleDevice;

        public ControllerInfo ControllerInfo { get; }

        public ConfigurationParametersProxy Configuration { get; private set; }

        public IParameterFactory ParameterFactory => _parameterFactory;

        public ControllerState State
        {
            get
            {
                // Demo mode wins over the device state. Otherwise Connected maps to Online and
                // every other BLE device state maps to Offline.
                if (IsDemoModeEnabled)
                {
                    return ControllerState.Demo;
                }

                return _bleDevice.State == Plugin.BLE.Abstractions.DeviceState.Connected ? ControllerState.Online : ControllerState.Offline;
            }
        }

        /// <summary>
        /// A null or empty password counts as no password.
        /// </summary>
        public bool HasAdminPassword => !string.IsNullOrEmpty(ControllerInfo.AdminPassword);

        public bool HasUserPassword => !string.IsNullOrEmpty(ControllerInfo.UserPassword);

        public bool IsDemoModeEnabled { get; }

        public GenericCharacteristicHandler<byte> LightLevel { get; private set; }

        public GenericCharacteristicHandler<LevelsData> Levels { get; private set; }

        public GenericCharacteristicHandler<LightCommandExtended> LightCommand { get; private set; }

        public GenericCharacteristicHandler<IdentifyV2data> IdentifyV2 { get; private set; }

        public ConfigurationNotificationCharacteristicHandler ChangeNotification { get; private set; }

        private void LightLevelNotificationCallback(byte newValue)
        {
            // Wraps the new level together with this controller, so subscribers can tell which
            // controller changed.
            var message = new ControllerLightLevelChangedMessage(this, newValue);
            _eventAggregator.GetEvent<ControllerLightLevelChangedEvent>().Publish(message);
        }

        private void IdentifyV2NotificationCallback(IdentifyV2data data)
        {
            _eventAggregator.GetEvent<InputDeviceIdentifyV2Event>().Publish(data);
        }

        /// <summary>
        /// Requires PostConstructorInit, since the handlers are null before it. It stops Levels or
        /// LightLevel by the same tunable white test used at creation, then the identify and change
        /// notification handlers.
        /// </summary>
        public void StopNotifications(bool lightLevelOnly = false)
        {
            if (IsTunableWhiteCmdSupported)
            {
                Levels.StopNotifications();
            }
            else
            {
                LightLevel.StopNotifications();
            }

            IdentifyV2.StopNotifications();

            ChangeNotification.StopNotifications();
        }

        /// <summary>
        /// Merges the given info into the live ControllerInfo. Id and Type are filled only while
        /// still unset (empty Guid, Unknown). Other fields are copied only when the source holds a
        /// value, so blanks never overwrite known data.
        /// </summary>
        public void SetControllerInfo(ControllerInfo controllerInfo)
        {
            if (ControllerInfo.Id == Guid.Empty)
            {
                ControllerInfo.Id = controllerInfo.Id;
            }

            if (ControllerInfo.Type == ControllerTypes.Unknown)
            {
                ControllerInfo.Type = controllerInfo.Type;
            }

            if (!string.IsNullOrEmpty(controllerInfo.Name))
            {
                ControllerInfo.Name = controllerInfo.Name;
            }

            if (!string.IsNullOrEmpty(controllerInfo.UserName))
            {
                ControllerInfo.UserName = controllerInfo.UserName;
            }

            if (!string.IsNullOrEmpty(controllerInfo.Description))
            {
                ControllerInfo.Description = controllerInfo.Description;
            }

            if (!string.IsNullOrEmpty(controllerInfo.Gtin))
            {
                ControllerInfo.Gtin = controllerInfo.Gtin;
            }

            if (!string.IsNullOrEmpty(controllerInfo.SerialNumber))
            {
                ControllerInfo.SerialNumber = controllerInfo.SerialNumber;
            }

            if (!string.IsNullOrEmpty(controllerInfo.FwVersion))
            {
                ControllerInfo.FwVersion = controllerInfo.FwVersion;
            }

            if (!string.IsNullOrEmpty(controllerInfo.HwVersion))
            {
                ControllerInfo.HwVersion = controllerInfo.HwVersion;
            }

            if (!string.IsNullOrEmpty(controllerInfo.AdminPassword))
            {
                ControllerInfo.AdminPassword = controllerInfo.AdminPassword;
            }

            if (!string.IsNullOrEmpty(controllerInfo.UserPassword))
            {
                ControllerInfo.UserPassword = controllerInfo.UserPassword;
                // The lock flag travels only together with a non-empty user password.
                ControllerInfo.UserPasswordLocked = controllerInfo.UserPasswordLocked;
            }

            if (!string.IsNullOrEmpty(controllerInfo.StreetAddress))
            {
                ControllerInfo.StreetAddress = controllerInfo.StreetAddress;
            }

            // Latitude and longitude are skipped when exactly 0.0, so a coordinate of 0.0 in the
            // source is not copied.
            if (controllerInfo.Latitude != default(double))
            {
                ControllerInfo.Latitude = controllerInfo.Latitude;
            }

            if (controllerInfo.Longitude != default(double))
            {
                ControllerInfo.Longitude = controllerInfo.Longitude;
            }

            if (controllerInfo.LastAccess != DateTime.MinValue)
            {
                ControllerInfo.LastAccess = controllerInfo.LastAccess;
            }

            if (controllerInfo.ProjectId != null)
            {
                ControllerInfo.ProjectId = controllerInfo.ProjectId;
            }

            if (controllerInfo.ControllerScenes != null)
            {
                // Replaces any existing scene set with a new one bound to this controller's
                // parameter factory, keeps the source version and adds each source entry through
                // its Clone().
                ControllerInfo.ControllerScenes = new ControllerScenes(ParameterFactory) { Version = controllerInfo.ControllerScenes.Version };
                foreach (int sceneNumber in controllerInfo.ControllerScenes.ControllerScenesList.Keys)
                {
                    ControllerInfo.ControllerScenes.ControllerScenesList.Add(sceneNumber, controllerInfo.ControllerScenes.ControllerScenesList[sceneNumber].Clone());
                }
            }

            if (controllerInfo.ControllerScenesGroupcast != null)
            {
                // Group-cast scenes are merged the same way as the scenes above, keyed by group
                // scene id.
                ControllerInfo.ControllerScenesGroupcast = new ControllerScenesGroupcast(ParameterFactory) { Version = controllerInfo.ControllerScenesGroupcast.Version };
                foreach (int groupIdScene in controllerInfo.ControllerScenesGroupcast.ControllerScenesList.Keys)
                {
                    ControllerInfo.ControllerScenesGroupcast.ControllerScenesList.Add(groupIdScene, controllerInfo.ControllerScenesGroupcast.ControllerScenesList[groupIdScene].Clone());
                }
            }
        }

        /// <summary>
        /// Reloads the configuration pages in a fixed order, one after another, with forceRead
        /// passed to each. Swarm configuration is read only when the controller supports it.
        /// </summary>
        public async Task LoadGroupingConfigurationParametersAsync(bool forceRead = false)
        {
            try
            {
                ConfigurationByteParametersPage = await ConfigurationByteParametersPage.GetDataSource(forceRead);
                Configuration2ByteParametersPage = await Configuration2ByteParametersPage.GetDataSource(forceRead);
                ConfigurationExtendedParametersPage = await ConfigurationExtendedParametersPage.GetDataSource(forceRead);
                LightStatusGroups = await LightStatusGroups.GetDataSource(forceRead);

                if (IsSwarmSupported)
                {
                    SwarmConfiguration = await SwarmConfiguration.GetDataSource(forceRead);
                }
            }
            catch (Exception exception)
            {
                // Nothing is rethrown, so callers cannot tell that loading failed. If the second
                // page times out, the first page keeps its new value while the later pages keep
                // their old ones. Known communication exceptions are logged as warnings and
                // anything else as a full exception.
                switch (exception)
                {
                    case TaskCanceledException _:
                    case EcgTimeoutException _:
                    case EcgDisconnectedException _:
                    case BleCharNotSupportException _:
                    case EcgException _:
                        Logger.Current.Warning(exception.Message);
                        break;
                    default:
                        Logger.Current.Exception(nameof(LoadGroupingConfigurationParametersAsync), exception);
                        break;
                }
            }
        }
    }
}
