/*
 * Decodes configuration notifications into generic byte-array parameters, so any topic and
 * parameter id arriving on the property-notification characteristic can be represented without a
 * dedicated class. Every decoded parameter shares the single PcsParameterHandler created for the
 * device in the constructor.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Plugin.BLE.Abstractions.Contracts;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    using System.Linq;

    public class ConfigurationNotificationCharacteristicHandler : GenericCharacteristicHandler<PcsParameter>
    {
        public ConfigurationNotificationCharacteristicHandler(
            IDevice bleDevice,
            Action<PcsParameter> notificationCallback = null) : base(bleDevice, UuidRegistry.Gatt.Service.Configuration, UuidRegistry.Gatt.Characteristic.PropertyNotification, notificationCallback)
        {
            ParameterHandler = new PcsParameterHandler(bleDevice);
        }

        private IPcsParameterHandler ParameterHandler { get; }

        public override PcsParameter Getter(byte[] bytes)
        {
            byte paramTopicId = bytes[0];
            byte paramId = bytes[1];
            var className = typeof(ConfigurationNotificationCharacteristicHandler).Name;
            // A 20-byte frame is treated as Medium with data from byte 3, giving 17 data bytes.
            // Any other length is treated as Short with data from byte 8, which leaves the data
            // empty for frames of 8 bytes or fewer.
            switch (bytes.Length)
            {
                case 20:
                    return new PcsParameter<byte[]>(new ParameterMetaData((TopicIds)paramTopicId, paramId, PropertyType.Medium, className, StopConditions.None, 8), ParameterHandler, bytes.Skip(3).ToArray());

                default:
                    return new PcsParameter<byte[]>(new ParameterMetaData((TopicIds)paramTopicId, paramId, PropertyType.Short, className, StopConditions.None, 8), ParameterHandler, bytes.Skip(8).ToArray());
            }
        }

        /// <summary>
        /// Sending passes the parameter's Data through unchanged, without the topic and id header
        /// that Getter strips.
        /// </summary>
        public override byte[] Setter(PcsParameter value)
        {
            return value.Data;
        }
    }
}
