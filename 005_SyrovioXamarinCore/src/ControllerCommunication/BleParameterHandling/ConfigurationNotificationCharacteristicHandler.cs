/*
 * Turns notifications from the configuration service into PcsParameter objects. Byte 0 becomes the
 * topic id, byte 1 the subset, and everything from byte 8 on becomes the payload; writes send the
 * parameter's Data unchanged. Queuing and subscription come from the generic base, and each parsed
 * parameter gets a PcsParameterHandler created for the same device.
 */
using System;
using System.Linq;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Plugin.BLE.Abstractions.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public class ConfigurationNotificationCharacteristicHandler : GenericCharacteristicHandler<PcsParameter>
    {
        public ConfigurationNotificationCharacteristicHandler(IDevice bleDevice, Action<PcsParameter> notificationCallback = null)
            : base(
                bleDevice, 
                UuidRegistry.Gatt.Service.Configuration, 
                UuidRegistry.Gatt.Characteristic.PropertyNotification,
                notificationCallback)
        {
            ParameterHandler = new PcsParameterHandler(bleDevice);
        }

        private IPcsParameterHandler ParameterHandler
        {
            get;
        }

        public override PcsParameter Getter(byte[] bytes)
        {
            // A buffer shorter than two bytes throws here. Bytes 2 to 7 are dropped, and a buffer
            // of eight bytes or fewer yields an empty payload.
            var ts = (TopicIds)bytes[0];
            var subset = bytes[1];
            var name = nameof(ConfigurationNotificationCharacteristicHandler);

            return new PcsParameter<byte[]>(
                new ParameterMetaData(ts, subset, PropertyType.Medium,
                name, StopCondition.None, 8),
                ParameterHandler,
                bytes.Skip(8).ToArray()
            );
        }

        public override byte[] Setter(PcsParameter value)
        {
            return value.Data;
        }
    }
}
