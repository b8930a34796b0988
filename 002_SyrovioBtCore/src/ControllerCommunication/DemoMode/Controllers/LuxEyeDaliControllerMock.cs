/*
 * Simulates a single-byte dimmable light controller for demo mode. It reads the starting level
 * from the level characteristic and derives the inherited on/off flag from it. A command byte of 2
 * on the command characteristic toggles the light: when off it writes back the remembered level,
 * and when on it first saves the current level and then writes zero. Level updates keep the on/off
 * flag in step.
 */
using System;
using Syrovio.Bt.Core.Helpers;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    public class LuxEyeDaliControllerMock : ControllerMock
    {
        /// <summary>
        /// Level that the next toggle on writes back.
        /// </summary>
        private byte _lightLevel;

        public LuxEyeDaliControllerMock(ControllerInfoStates controllerInfoState, string name,
            Guid id = default, int rssi = 0) : base(ControllerTypes.LuxEyeDali, controllerInfoState, name, id, rssi)
        {
            Init();
        }

        private async void Init()
        {
            var lightService = await GetServiceAsync(UuidRegistry.Gatt.Service.LightLevel);

            var lightStateCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightCommand);
            var lightLevelCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightLevel);

            // If the initial level is 0, the restore value is also 0, so toggling on writes 0
            // until a non-zero level arrives.
            _lightLevel = lightLevelCharacteristic.Value[0];

            _lightState = _lightLevel != 0;

            lightStateCharacteristic.ValueUpdated += (sender, args) =>
            {
                var lightState = lightStateCharacteristic.Value[0];
                if (lightState == 2)
                {
                    byte[] bytes;
                    if (!_lightState)
                    {
                        bytes = new[] {_lightLevel};
                    }
                    else
                    {
                        // The saved level is taken from the live characteristic, e.g. 60 is kept
                        // while 0 is written.
                        _lightLevel = lightLevelCharacteristic.Value[0];
                        bytes = new byte[] {0x00};
                    }

                    var __ = lightLevelCharacteristic.WriteAsync(bytes);
                }
            };

            lightLevelCharacteristic.ValueUpdated += (sender, args) =>
            {
                var lightLevel = lightLevelCharacteristic.Value[0];
                // Any non-zero level counts as on.
                _lightState = lightLevel != 0;

                Logger.Current.Debug($"LightLevel written {lightLevel}");
            };
        }
    }
}
