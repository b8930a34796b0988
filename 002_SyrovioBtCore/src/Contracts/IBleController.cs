/*
 * Describes one BLE controller as the app sees it: its identity, firmware, state machine and
 * Plugin.BLE device, the managers for each data area, capability flags, live characteristic
 * handlers, and async operations that load, validate and write its data. Several loads come paired
 * with a synchronous Validate method, such as ReadControllerScenesAsync with
 * ValidateControllerScenes, and many take a force flag that defaults to false. Support is split
 * between controller-side flags (Is...Supported, IsSupportedByController) and app-side flags
 * (IsApp..., IsSupportedByApp).
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IBleController
    {
        public Guid Id { get; }
        public string Name { get; }
        public ControllerTypes Type { get; }
        /// <summary>
        /// A System.Version, the same type IAppConfigurationService takes as firmwareVersion in its
        /// feature lookups.
        /// </summary>
        public Version FwVersion { get; }
        public ControllerState State { get; }
        public ControllerStateMachine StateMachine { get; }
        public ControllerInfo ControllerInfo { get; }
        public ConfigurationParametersProxy Configuration { get; }
        public IParameterFactory ParameterFactory { get; }
        /// <summary>
        /// The Plugin.BLE device behind this controller; IBluetoothService operations take the same
        /// IDevice type.
        /// </summary>
        public IDevice BleDevice { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// The managers are settable, so they can be replaced after the controller is built.
        /// </summary>
        public FieldDeviceManager EcgDevicesManager { get; set; }
        public GroupManager GroupsManager { get; set; }
        public DeviceGroupManager DeviceGroup { get; set; }
        public InputDevicesManager InpDevicesManager { get; set; }
        public HclCurvesTimersManager HclManager { get; set; }
        public TimersManager TimsManager { get; set; }
        public RtcTime RtcManager { get; set; }

        /// <summary>
        /// Read-only capability flags covering commands, grouping, fast read, clock, timers, input
        /// devices and firmware-update speeds.
        /// </summary>
        public bool IsOnOffCmdSupported { get; }
        public bool IsDimmingCmdSupported { get; }
        public bool IsTunableWhiteCmdSupported { get; }
        public bool IsGroupingSupported { get; }
        public bool IsDaliParametersSupported { get; }
        public bool IsStoreLrSetPointViaDedicatedCommandSupported { get; }
        public bool IsFastReadSupported { get; }
        public bool IsRtcSupported { get; }
        public bool IsHclSupported { get; }
        public bool IsTimerSupported { get; }
        public bool IsInputDeviceListSupported { get; }
        public bool IsSwarmSupported { get; }
        public bool IsUpdateSlowSpeedSupported { get; }
        public bool IsUpdateFastSpeedSupported { get; }
        public bool IsUpdateHiSpeedSupported { get; }
        public bool IsUpdateHiSpeedWithFwTypeSupported { get; }

        /// <summary>
        /// App-side flags, separate from the controller capability flags above, covering firmware
        /// upgrade and which configuration pages the app shows.
        /// </summary>
        public bool IsFwUpgradeSupportedByApp { get; }
        public bool IsAppSupportedFwUpgrade { get; }
        public bool IsAppSupportedFwUpgradeAnyVersion { get; }
        public bool IsAppShowedInputDevice { get; }
        public bool IsAppShowedConfHcl { get; }
        public bool IsAppShowedConfTimer { get; }

        // Demo mode
        public bool IsDemoModeEnabled { get; }

        public bool IsPresentationModeActive { get; }
        public bool ControllerIsBusy { get; }

        public bool HasAnyTunableWhiteBallast { get; }

        public bool IsAddressingRunning { get; }

        public bool IsGroupingEnabled { get; }

        public bool IsHclEnabled { get; }

        public HclStates HclState { get; }

        public bool IsAnUnstableFwToUpdate { get; }

        /// <summary>
        /// One of the few settable state values, along with HowManyLsSensorAreActive and
        /// LightStatusGroups.
        /// </summary>
        public ForceUpgradeStates ForceUpgradeState { get; set; }

        /// <summary>
        /// Queries a single feature by enum only; IAppConfigurationService's equivalent checks need
        /// the type and version passed in.
        /// </summary>
        public bool IsSupportedByController(ControllerFeaturesType ctrlFeatType);

        public bool IsSupportedByApp(AppFeaturesType appFeatType);

        public bool HasAdminPassword { get; }
        public bool HasUserPassword { get; }

        public bool AreConfigurationParametersLoaded { get; }
        public bool IsDayLightRegulationActive { get; }

        public int HowManyLsSensorAreActive { get; set; }

        public int NumberOfLightSensors { get; }
        public int NumberOfMotionSensors { get; }

        /// <summary>
        /// Typed handlers for live data: a byte light level, levels, extended light commands and
        /// identify data, the same payload types ILightingControlService sends.
        /// </summary>
        public GenericCharacteristicHandler<byte> LightLevel { get; }

        public GenericCharacteristicHandler<LevelsData> Levels { get; }

        public GenericCharacteristicHandler<LightCommandExtended> LightCommand { get; }

        public GenericCharacteristicHandler<IdentifyV2data> IdentifyV2 { get; }

        public Task StartNotificationsAsync();

        /// <summary>
        /// The counterpart of StartNotificationsAsync; lightLevelOnly defaults to false.
        /// </summary>
        public void StopNotifications(bool lightLevelOnly = false);

        public void SetControllerInfo(ControllerInfo controllerInfo);

        public Task ReadControllerScenesAsync(bool forceRead = false);
        public void ValidateControllerScenes();

        public Task ReadControllerInfoAsync();

        public Task SaveAndUpdateControllerNameAndDescriptionAsync();

        /// <summary>
        /// Start-up loading has a separate user-app variant, and each variant has its own Validate
        /// method.
        /// </summary>
        public Task LoadAndUpdateControllerInfoAtStartUpAsync(bool forceRead = false);
        public void ValidateControllerInfoAtStartUp();

        public Task LoadAndUpdateControllerInfoAtStartUpUserAppAsync(bool forceRead = false);
        public void ValidateControllerInfoAtStartUpUserApp();

        public Task StartCalibrationAsync();

        /// <summary>
        /// These two return a bool result, unlike most writes here, which return a plain Task.
        /// </summary>
        public Task<bool> SaveCurrentRegulationPointAsync();

        public Task<bool> ApplyConfigurationAsync(Configuration configuration);

        /// <summary>
        /// The fast configuration load has no Validate partner, while the live-data page and
        /// start-up loads do.
        /// </summary>
        public Task LoadConfigurationParametersFastAsync(bool forceLoad = false);

        public Task LoadLiveDataPageFastAsync(bool forceLoad = false);
        public void ValidateLiveDataPage();

        public Task LoadConfigurationParametersAtStartUpAsync(bool forceLoad = false);
        public void ValidateConfigurationParametersAtStartUp();

        public Network Network { get; }
        public LiveData LiveData { get; }

        /// <summary>
        /// Error mute flags are held as a byte and presentation mode as a bool, both as
        /// PcsParameter values.
        /// </summary>
        public PcsParameter<byte> ErrorMuteFlags { get; }

        public PcsParameter<bool> PresentationMode { get; }

        public bool HasMotionSensor { get; }

        public bool HasLightSensor { get; }

        public string UserName { get; }

        public Task ChangeFactoryNewStateAsync();

        /// <summary>
        /// Presentation mode and the Pir test each use separate start and stop methods rather than
        /// a flag.
        /// </summary>
        public Task ActivatePresentationModeAsync();

        public Task StopPresentationModeAsync();

        public Task StartPirTestAsync();

        public Task StopPirTestAsync();

        public Task RebootAsync();

        public Task UpdateNetworkInfoAsync(bool forceLoad = false);

        public Task LoadStateInfoAsync(bool forceLoad = false);

        /// <summary>
        /// Takes any Enum, so this contract does not fix which command type is sent.
        /// </summary>
        public Task SendCommandAsync(Enum command);

        public LightStatusGroups LightStatusGroups { get; set; }

        /// <summary>
        /// The flag is named forceRead here but forceUpdate on the scene load below.
        /// </summary>
        public Task LoadGroupingConfigurationParametersAsync(bool forceRead = false);

        public Task LoadSceneConfigurationParametersAsync(bool forceUpdate = false);

        void UpdateGroupDataInConfiguration();

        /// <summary>
        /// Scene and SceneGroupcast each have their own update method.
        /// </summary>
        public Task UpdateSceneInControllerAsync(Scene scene);
        public Task UpdateSceneGroupcastInControllerAsync(SceneGroupcast scene);

        public Task LoadControllerParametersAtStartUpAsync();

        public void ValidateControllerParametersAtStartUp();

        /// <summary>
        /// Returns a Task without the Async suffix, as do the two reset methods below.
        /// </summary>
        public Task PersistControllerInDb();

        public Task LoadLiveDataAtStartupAsync(bool forceLoad = false);

        public void ValidateLiveDataAtStartup();

        public Task ResetControllerToFactoryDefaults();

        public Task ResetInputDevices();

        /// <summary>
        /// Takes no arguments, unlike IAppConfigurationService.LoadControllerFeaturesSupported,
        /// which needs the type, version and demo flag.
        /// </summary>
        public void LoadControllerFeaturesSupported();
    }
}
