/*
 * Simulates a DALI light controller with a level and two-byte pair for demo mode. It reads the
 * starting level from the level/colour-temperature characteristic and writes a fixed two-byte
 * value into bytes 2–3. It then keeps the on/off flag in step with level updates. A command byte
 * of 2 toggles the light by writing either the remembered level or zero back to that
 * characteristic.
 */
using System;
using Syrovio.Bt.Core.Helpers;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    public class DaliEcoRtcBtControllerMock : ControllerMock
    {
        /// <summary>
        /// Level to restore on the next toggle on; it is refreshed just before switching off.
        /// </summary>
        private byte _lightLevel;
        private byte _twLevelByte1;
        private byte _twLevelByte2;

        public DaliEcoRtcBtControllerMock(ControllerInfoStates controllerInfoStates, string name,
            Guid id = default, int rssi = 0) : base(ControllerTypes.DaliEcoRtcBt, controllerInfoStates, name, id, rssi)
        {
            Init();
        }

        /// <summary>
        /// The constructor does not await this, so the fields and handlers exist only once both
        /// characteristic lookups have finished.
        /// </summary>
        private async void Init()
        {
            var lightService = await GetServiceAsync(UuidRegistry.Gatt.Service.Light);

            var lightStateCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightCommand);
            var levelCtCharacteristic = await lightService.GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.LightLevelColourTemp);

            _lightLevel = levelCtCharacteristic.Value[0];

            // BitConverter follows the machine's byte order; on little-endian hardware 2700
            // (0x0A8C) yields 0x8C then 0x0A, and only these two low bytes are kept.
            var bytes = BitConverter.GetBytes(2700);
            _twLevelByte1 = bytes[0];
            _twLevelByte2 = bytes[1];

            levelCtCharacteristic.Value[2] = _twLevelByte1;
            levelCtCharacteristic.Value[3] = _twLevelByte2;

            _lightState = _lightLevel != 0;

            levelCtCharacteristic.ValueUpdated += (sender, args) =>
            {
                // The characteristic value needs at least four bytes, since indexes 0, 2 and 3 are
                // read.
                var lightLevel = levelCtCharacteristic.Value[0];
                _lightState = lightLevel != 0;

                _twLevelByte1 = levelCtCharacteristic.Value[2];
                _twLevelByte2 = levelCtCharacteristic.Value[3];

                Logger.Current.Debug($"LightLevel written {lightLevel}");
            };

            lightStateCharacteristic.ValueUpdated += (_, args) =>
            {
                var lightState = lightStateCharacteristic.Value[0];
                // Only command 2 toggles; any other command byte is ignored.
                if (lightState == 2)
                {
                    byte[] newValue;
                    if (!_lightState)
                    {
                        // Byte 1 is always written as 0, while bytes 2–3 carry the stored pair
                        // unchanged.
                        newValue = new[] {_lightLevel, (byte) 0, _twLevelByte1, _twLevelByte2};
                    }
                    else
                    {
                        // The current level is saved before zeroing so the next toggle restores
                        // it, e.g. level 80 is kept and 0 is written.
                        _lightLevel = levelCtCharacteristic.Value[0];
                        newValue = new[] {(byte) 0, (byte) 0, _twLevelByte1, _twLevelByte2};
                    }

                    var __ = levelCtCharacteristic.WriteAsync(newValue);
                }
            };
        }
    }
}
