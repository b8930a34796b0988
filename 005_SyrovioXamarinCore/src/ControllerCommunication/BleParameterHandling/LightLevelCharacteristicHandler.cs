/*
 * Exposes the light level as a single byte on the light service chosen for the controller type.
 * Getter takes only the first received byte, ignoring the rest, and Setter sends a one-byte array.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public class LightLevelCharacteristicHandler : GenericCharacteristicHandler<byte>
    {
        public LightLevelCharacteristicHandler(IDevice bleDevice, ControllerType controllerType, Action<byte> notificationCallback)
            : base(bleDevice, UuidRegistry.Gatt.Service.GetLightServiceUuid(controllerType), UuidRegistry.Gatt.Characteristic.LightLevel, notificationCallback)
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
