/*
 * Exposes the light state as one byte on the light service chosen for the controller type, casting
 * between that byte and the LightState enum.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Xamarin.Core.Models;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public class LightStateCharacteristicHandler : GenericCharacteristicHandler<LightState>
    {
        public LightStateCharacteristicHandler(IDevice bleDevice, ControllerType controllerType, Action<LightState> notificationCallback = null)
            : base(bleDevice, UuidRegistry.Gatt.Service.GetLightServiceUuid(controllerType), UuidRegistry.Gatt.Characteristic.LightState, notificationCallback)
        {
        }

        public override LightState Getter(byte[] bytes)
        {
            // The cast does not check that the byte is a defined LightState member, so unknown
            // values pass through as bare numbers.
            return (LightState)bytes[0];
        }

        public override byte[] Setter(LightState value)
        {
            return new[] { ((byte)value) };
        }
    }
}
