using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    /// <summary>
    /// A simulated controller: a BLE device, always connected, that advertises like a controller of its type
    /// and whose GATT services answer the normal protocol from <see cref="ControllerData"/>.
    /// </summary>
    public abstract class ControllerMock : IDevice
    {
        /// <summary>
        /// State flags of the controller as it advertises them.
        /// </summary>
        public enum ControllerInfoStates : byte
        {
            IsFactoryNew = AdvertisingStatesOfController.ControllerInfoStateMask.FactoryNew,
            HasUserPassword = AdvertisingStatesOfController.ControllerInfoStateMask.UserPassword
        }

        private readonly IReadOnlyList<IService> _services;

        /// <summary>
        /// Whether the light is on; the controller mocks keep it from the light commands and levels.
        /// </summary>
        protected bool _lightState;

        protected ControllerMock(ControllerTypes controllerType, ControllerInfoStates controllerInfoState, string name,
            Guid id = default, int rssi = 0)
        {
            Id = id == default ? Guid.NewGuid() : id;
            Rssi = rssi;
            // advertised name: device key, type letter, state flags, separator, name
            Name = $"{DeviceUtils.DeviceKey}{GetTypeLetter(controllerType)}{(char)('0' + (byte)controllerInfoState)}" +
                   $"{DeviceUtils.SeparatorCharNew}{name.EncodeName()}";
            ControllerData = new ControllerDataMock(controllerType, name,
                controllerInfoState.HasFlag(ControllerInfoStates.IsFactoryNew));
            _services = CreateServices(controllerType, ControllerData);
        }

        public ControllerDataMock ControllerData { get; }

        #region IDevice

        public Guid Id { get; }

        public string Name { get; }

        public int Rssi { get; }

        public object NativeDevice => null;

        public DeviceState State => DeviceState.Connected;

        public IList<AdvertisementRecord> AdvertisementRecords { get; } = new List<AdvertisementRecord>();

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(_services);
        }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(_services.FirstOrDefault(s => s.Id == id));
        }

        public Task<bool> UpdateRssiAsync()
        {
            return Task.FromResult(true);
        }

        public Task<int> RequestMtuAsync(int requestValue)
        {
            return Task.FromResult(requestValue);
        }

        public bool UpdateConnectionInterval(ConnectionInterval interval)
        {
            return true;
        }

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Seeds the property store from the default configuration of the controller type.
        /// </summary>
        public void InitializePropertiesDictionary()
        {
            ControllerInfoMock.Init(ControllerData);
            ConfigurationInfoMock.Init(ControllerData);
            ConfigurationParameterMock.Init(ControllerData);
            ConfigurationParameterExtendedMock.Init(ControllerData);
            RtcTimeMock.Init(ControllerData);
            CurvesTimersMock.Init(ControllerData);
            ConnectedDevicesInfoMock.Init(ControllerData);
            SwarmConfigurationMock.Init(ControllerData);
            // no scenes yet: presence flags and version all zero
            ControllerData.SetDataForTopicIdAndPropertyId(TopicIds.Scenes, (byte)ScenesPropertyIds.ScenesMetadata, new byte[6]);
        }

        /// <summary>
        /// Light of a DALI controller on the light service: a toggle command (2) switches the light off, or back on
        /// at its last level (colour temperature unchanged), by writing the levels characteristic; a level written there
        /// sets whether the light is on.
        /// </summary>
        protected async void InitLightServiceLevels()
        {
            var lightService = await GetServiceAsync(UuidRegistry.Gatt.Service.Light);

            var lightStateCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightCommand);
            var levelsCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightLevelColourTemp);

            var lightLevel = levelsCharacteristic.Value[0];
            _lightState = lightLevel != 0;

            levelsCharacteristic.ValueUpdated += (sender, args) =>
            {
                _lightState = levelsCharacteristic.Value[0] != 0;
            };

            lightStateCharacteristic.ValueUpdated += (sender, args) =>
            {
                if (lightStateCharacteristic.Value[0] != 2)
                {
                    return;
                }

                var levels = levelsCharacteristic.Value;
                if (_lightState)
                {
                    lightLevel = levels[0];
                }

                var __ = levelsCharacteristic.WriteAsync(new[] { _lightState ? (byte)0 : lightLevel, (byte)0, levels[2], levels[3] });
            };
        }

        private static char GetTypeLetter(ControllerTypes controllerType)
        {
            switch (controllerType)
            {
                case ControllerTypes.LuxEyeDali:
                    return 'D';
                case ControllerTypes.LuxEyeSwitch:
                    return 'S';
                case ControllerTypes.DaliEcoBt:
                    return 'E';
                case ControllerTypes.DaliAcuBt:
                    return 'B';
                case ControllerTypes.DaliEcoRtcBt:
                    return 'R';
                default:
                    throw new ArgumentOutOfRangeException(nameof(controllerType), controllerType, null);
            }
        }

        /// <summary>
        /// The services of the controller type. The app reaches the light, as its light service version and
        /// colour temperature support decide, through the light service (light command, levels and colour
        /// temperature) or through the older per-type service (light command and level; the switch always uses
        /// its own one). Both are one light: the DALI controllers share the light command between the two
        /// services, and a level written to the level or the levels characteristic shows in the other.
        /// </summary>
        private static IReadOnlyList<IService> CreateServices(ControllerTypes controllerType, ControllerDataMock controllerData)
        {
            var services = new List<ServiceMock>
            {
                new ConfigurationServiceMock(controllerData),
                new DeviceIdentificationServiceMock()
            };

            if (controllerType == ControllerTypes.LuxEyeSwitch)
            {
                services.Add(new LightLevelServiceMock(controllerType, controllerData));
                services.Add(new LevelsServiceMock(controllerType, controllerData));
            }
            else
            {
                var lightService = new LightServiceMock(controllerType, controllerData);
                services.Add(lightService);
                services.Add(new DaliLightLevelServiceMock(
                    lightService.Characteristics.First(c => c.Id == UuidRegistry.Gatt.Characteristic.LightCommand)));
            }

            var characteristics = services.SelectMany(s => s.Characteristics).Cast<CharacteristicMock>().ToList();
            var lightLevel = characteristics.First(c => c.Id == UuidRegistry.Gatt.Characteristic.LightLevel);
            var levels = characteristics.First(c => c.Id == UuidRegistry.Gatt.Characteristic.LightLevelColourTemp);
            lightLevel.ValueUpdated += (sender, args) => CopyLevel(lightLevel, levels);
            levels.ValueUpdated += (sender, args) => CopyLevel(levels, lightLevel);

            return services;
        }

        private static void CopyLevel(ICharacteristic from, ICharacteristic to)
        {
            if (to.Value[0] != from.Value[0])
            {
                var __ = to.WriteAsync(new[] { from.Value[0] });
            }
        }

        /// <summary>
        /// The light level service of the DALI controllers before the light service (light command and level).
        /// </summary>
        private class DaliLightLevelServiceMock : ServiceMock
        {
            public DaliLightLevelServiceMock(ICharacteristic lightCommand) :
                base(UuidRegistry.Gatt.Service.LightLevel, "LightLevelService", true)
            {
                Characteristics = new List<ICharacteristic>
                {
                    new LightLevelCharacteristicMock(),
                    lightCommand
                };
            }
        }
    }
}
