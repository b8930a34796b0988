/*
 * One BLE lighting controller as the app sees it: identity, type, reachability state and stored
 * ControllerInfo. It also exposes handlers for the live light level, the combined levels and the
 * light state. Beyond these it loads, applies and persists configuration, scene, network, state
 * and live-data parameters, and controls presentation mode, PIR tests and reboot.
 * CreateSceneCommand relies on Id, Type, State, ControllerInfo, SupportsTunnableWhite, Levels and
 * LightLevel.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Models.App;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IBleController
    {
        Guid Id { get; }
        string Name { get; }
        ControllerType Type { get; }
        /// <summary>
        /// Offline disables scene creation. Demo sends new scenes to the local store instead of the
        /// device.
        /// </summary>
        ControllerState State { get; }
        /// <summary>
        /// Holds the ControllerScenes list that scene creation counts against its limit of 24 and
        /// edits in place.
        /// </summary>
        ControllerInfo ControllerInfo { get; }
        ConfigurationParametersProxy Configuration { get; }
        IParameterFactory ParameterFactory { get; }
        IDevice BleDevice { get; }
        string SerialNumber { get; }
        bool HasAdminPassword { get; }
        bool HasUserPassword { get; }
        /// <summary>
        /// Decides which handler scene creation reads. When true it reads Levels; otherwise it
        /// reads LightLevel alone and sets the tunable-white level to 0.
        /// </summary>
        bool SupportsTunnableWhite { get; }

        /// <summary>
        /// Byte-valued handler. Its GetAsync supplies the current light level for controllers
        /// without tunable white.
        /// </summary>
        GenericCharacteristicHandler<byte> LightLevel { get; }
        GenericCharacteristicHandler<LevelsData> Levels { get; }
        GenericCharacteristicHandler<LightState> LightState { get; }

        Task StartNotificationsAsync();

        void StopNotifications(bool lightLevelOnly = false);
        void SetControllerInfo(ControllerInfo controllerInfo);
        Task ReadControllerScenesAsync(bool forceRead = false);
        Task ReadControllerInfoAsync();
        Task SaveAndUpdateControllerNameAndDescriptionAsync();
        Task LoadAndUpdateControllerInfoAtStartUpAsync(bool forceRead = false);
        Task DeleteSceneAsync(int index);
        Task StartCalibrationAsync();
        int NumberOfLightSensors { get; }
        int NumberOfMotionSensors { get; }

        Task ApplyAsync(Configuration configuration);
        Task ApplyFastAsync(Configuration configuration);
        Task LoadConfigurationParametersFastAsync(bool forceLoad = false);
        Task LoadLiveDataPageFastAsync(bool forceLoad = false);
        Task LoadConfigurationParametersAtStartUpAsync(bool forceLoad = false);
        bool IsPresentationModeActive { get; }
        bool IsProgrammed { get; }
        bool IsInNetwork { get; }
        bool IsInPirTest { get; set; }
        bool HasTunableWhite { get; }
        Network Network { get; }
        LiveData LiveData { get; }
        PcsParameter<byte> ErrorMuteFlags { get; }
        PcsParameter<bool> PresentationMode { get; }
        bool HasMotionSensor { get; }
        bool HasLightSensor { get; }

        string UserName { get; }

        Task EnableIsInNetworkStateAsync();
        Task ChangeFactoryNewStateAsync();
        Task ActivatePresentationModeAsync();
        Task StopPresentationModeAsync();
        Task StartPirTestAsync();
        Task StopPirTestAsync();
        Task RebootAsync();
        Task UpdateNetworkInfoAsync(bool forceLoad = false);
        Task LoadStateInfoAsync(bool forceLoad = false);
        bool IsSupportedFastRead();
        Task UpdateSceneInControllerAsync(Scene scene);
        Task LoadControllerParametersAtStartUpAsync();
        Task PersistControllerInDb();
        Task LoadLiveDataAtStartupAsync(bool forceLoad = false);
    }
}
