/*
 * Simulates an on/off switch controller for demo mode that starts in the on state. A command byte
 * of 2 on the command characteristic writes either full level 100 or 0 to the level
 * characteristic, depending on the current flag. Updates to the level characteristic set the flag,
 * so state follows whatever level is reported rather than the command.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    public class LuxEyeSwitchControllerMock : ControllerMock
    {
        public LuxEyeSwitchControllerMock(ControllerInfoStates controllerInfoState, string name,
            Guid id = default, int rssi = 0) : base(ControllerTypes.LuxEyeSwitch, controllerInfoState, name, id, rssi)
        {
            Init();
        }

        private async void Init()
        {
            var lightService = await GetServiceAsync(UuidRegistry.Gatt.Service.LightSwitch);

            var lightCommandCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightCommand);
            var lightLevelCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightLevel);

            // The flag starts as on regardless of the characteristic's value, so the first toggle
            // writes 0.
            _lightState = true;

            lightCommandCharacteristic.ValueUpdated += (sender, args) =>
            {
                var lightState = lightCommandCharacteristic.Value[0];
                if (lightState == 2)
                {
                    byte[] bytes;
                    if (_lightState == false)
                    {
                        // Unlike the dimmable mocks, no previous level is kept, so switching on
                        // always writes 100.
                        bytes = new byte[] {100};
                    }
                    else
                    {
                        bytes = new byte[] {0x00};
                    }

                    var __ = lightLevelCharacteristic.WriteAsync(bytes);
                }
            };

            lightLevelCharacteristic.ValueUpdated += (sender, args) =>
            {
                var lightLevel = lightLevelCharacteristic.Value[0];
                // Any non-zero level, not only 100, counts as on.
                _lightState = lightLevel != 0;
            };
        }
    }
}
