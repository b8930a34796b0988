/*
 * Simulates the short property characteristic in demo mode using the same request handling as the
 * medium one but with an eight-byte header and a four-byte payload. Write reads topic, property id
 * and control from bytes 0 to 2, asks the topic's mock whether the property is simulated for the
 * Short type, and passes anything unsimulated to the base class. A simulated read (control 0) is
 * answered by the topic mock's ReadProperty and stored in Value with the full header echoed, while
 * other controls go to WriteProperty. WriteCommand handles every topic of the other two switches
 * except LiveData.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;
using System.Linq;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Requests are 8 header bytes plus 4 payload bytes, 12 in all, and this instance is handed to
    /// each topic mock it dispatches to.
    /// </summary>
    public class PropertyShortCharacteristicMock : ConfigurationCharacteristicMock
    {
        /// <summary>
        /// Bytes 3 to 7 are never read by Write but belong to the header, so they are copied
        /// unchanged into any reply.
        /// </summary>
        protected override int HeaderSize => 8;

        /// <summary>
        /// Payload length for SubArray, so the payload spans indexes 8 to 11 of a full request.
        /// </summary>
        protected override int DataSize => 4;

        /// <summary>
        /// Given to each IsSimulated call, letting a topic mock treat the same property id
        /// differently on short and medium characteristics.
        /// </summary>
        public override BleParameters.PropertyType PropertyType { get => BleParameters.PropertyType.Short; }

        /// <summary>
        /// Passes controllerData and the PropertyShort UUID to the base constructor, readable and
        /// writable without indications.
        /// </summary>
        public PropertyShortCharacteristicMock(ControllerDataMock controllerData) : 
            base(UuidRegistry.Gatt.Characteristic.PropertyShort, "PropertyShortCharacteristic", controllerData, 
                isReadable: true, 
                isWritable: true, 
                isIndicateable: false)
        {
        }

        public override void Write(byte[] data)
        {
            // Only three header bytes are decoded even though the header is eight long; data under
            // three bytes throws IndexOutOfRangeException on these reads.
            BleParameters.TopicIds topicId = (BleParameters.TopicIds)data[0];
            byte propertyId = data[1];
            byte control = data[2];
            // Payload read with offset HeaderSize and length DataSize, here from index 8 for 4
            // bytes.
            var dataValue = data.SubArray(HeaderSize, DataSize);

            // Requests for properties no mock simulates, or for unlisted topic bytes, go whole to
            // the base implementation.
            if (!IsCharacteristicSimulated(topicId, propertyId))
            {
                base.Write(data);
                return;
            }

            // Control 0 is a read; the four payload bytes are the initial buffer ReadProperty
            // works on.
            if (control == 0)
            {
                var dataAnswer = dataValue;
                // The answer may be a new array returned through ref; when ReadProperty returns
                // false, Value is left as it was.
                if (PrepareAnswer(topicId, propertyId, ref dataAnswer))
                {
                    // Example: request [topic, prop, 0, h3..h7, p0..p3] gives Value = [topic,
                    // prop, 0, h3..h7] followed by the answer, and byte 2 is then set to 2 so the
                    // reply shows control 2 instead of 0.
                    Value = data.Take(HeaderSize).Concat(dataAnswer).ToArray();
                    Value[2] = 2;
                }
                return;
            }
            // Its bool result is ignored, so an unhandled command passes silently.
            WriteCommand(topicId, propertyId, dataValue);
        }

        /// <summary>
        /// Unlisted topics return false, routing the request to base.Write.
        /// </summary>
        private bool IsCharacteristicSimulated(BleParameters.TopicIds topicId, byte propertyId)
        {
            switch (topicId)
            {
                case BleParameters.TopicIds.ControllerInfo:
                    return ControllerInfoMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.ConfigurationInfo:
                    return ConfigurationInfoMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.ConfigurationParameter:
                    return ConfigurationParameterMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.ConfigurationParameterExtended:
                    return ConfigurationParameterExtendedMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.ConfigurationParameterInternal:
                    return ConfigurationParameterInternalMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.LiveData:
                    return LiveDataMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.CurvesTimers:
                    return CurvesTimersMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.RtcTime:
                    return RtcTimeMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.Scenes:
                    return ScenesMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.ConnectedDevicesInfo:
                    return ConnectedDevicesInfoMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.Swarm:
                    return SwarmConfigurationMock.IsSimulated(propertyId, PropertyType);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Covers the same topics as IsCharacteristicSimulated, so every simulated read finds a
        /// matching ReadProperty.
        /// </summary>
        private bool PrepareAnswer(BleParameters.TopicIds topicId, byte propertyId, ref byte[] dataAnswer)
        {
            switch (topicId)
            {
                case BleParameters.TopicIds.ControllerInfo:
                    return ControllerInfoMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.ConfigurationInfo:
                    return ConfigurationInfoMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.ConfigurationParameter:
                    return ConfigurationParameterMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.ConfigurationParameterExtended:
                    return ConfigurationParameterExtendedMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.ConfigurationParameterInternal:
                    return ConfigurationParameterInternalMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.LiveData:
                    return LiveDataMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.CurvesTimers:
                    return CurvesTimersMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.RtcTime:
                    return RtcTimeMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.Scenes:
                    return ScenesMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.ConnectedDevicesInfo:
                    return ConnectedDevicesInfoMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.Swarm:
                    return SwarmConfigurationMock.ReadProperty(this, propertyId, ref dataAnswer);
                default:
                    return false;
            }
        }

        /// <summary>
        /// No LiveData case exists, so a write-control request for a simulated LiveData property
        /// falls to default and Write takes no further action.
        /// </summary>
        private bool WriteCommand(BleParameters.TopicIds topicId, byte propertyId, byte[] dataValue)
        {
            switch (topicId)
            {
                case BleParameters.TopicIds.ControllerInfo:
                    return ControllerInfoMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.ConfigurationInfo:
                    return ConfigurationInfoMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.ConfigurationParameter:
                    return ConfigurationParameterMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.ConfigurationParameterExtended:
                    return ConfigurationParameterExtendedMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.ConfigurationParameterInternal:
                    return ConfigurationParameterInternalMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.CurvesTimers:
                    return CurvesTimersMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.RtcTime:
                    return RtcTimeMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.Scenes:
                    return ScenesMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.ConnectedDevicesInfo:
                    return ConnectedDevicesInfoMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.Swarm:
                    return SwarmConfigurationMock.WriteProperty(this, propertyId, dataValue);
                default:
                    return false;
            }
        }

    }
}
