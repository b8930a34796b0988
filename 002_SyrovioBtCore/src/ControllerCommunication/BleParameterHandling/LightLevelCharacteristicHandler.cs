/*
 * Reads and writes a single light-level byte on a characteristic whose service is selected from
 * the controller type and the new-service flag. Getter takes only byte 0, so any extra bytes are
 * ignored and an empty array throws.
 */
using Syrovio.Bt.Core.Contracts;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    public class LightLevelCharacteristicHandler : GenericCharacteristicHandler<byte>
    {
        public LightLevelCharacteristicHandler(
            IBleController bleController,
            bool isNewServiceCharacteristicsBT,
            Action<byte> notificationCallback) : base(
                bleController.BleDevice,
                UuidRegistry.Gatt.Service.GetLightServiceUuid(bleController.Type, isNewServiceCharacteristicsBT),
                UuidRegistry.Gatt.Characteristic.LightLevel,
                notificationCallback)
        {
        }

        public override byte Getter(byte[] bytes)
        {
            return bytes[0];
        }

        public override byte[] Setter(byte value)
        {
            return new[] { value };
        }
    }
}
