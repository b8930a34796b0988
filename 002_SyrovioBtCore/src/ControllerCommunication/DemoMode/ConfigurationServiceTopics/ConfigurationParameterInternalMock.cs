/*
 * Simulates the internal configuration-parameter topic for demo controllers by id range rather
 * than by named ids. Ids 0 to 8 hold one-byte values and ids 128 to 134 hold two-byte values.
 * IsSimulated and ReadProperty accept both ranges, and ReadProperty returns whatever bytes storage
 * holds. WriteProperty trims the incoming buffer to the range's width before storing it.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class ConfigurationParameterInternalMock
    {
        private static TopicIds _topicId = TopicIds.ConfigurationParameterInternal;

        /// <summary>
        /// Ids 9 to 127 and ids above 134 fall outside both ranges, and all three public methods
        /// report them as not handled.
        /// </summary>
        private const byte LastSingleBytePropertyId = 8;
        private const byte FirstDoubleBytePropertyId = 128;
        private const byte LastDoubleBytePropertyId = 134;

        private static bool IsSingleByteProperty(byte propertyId)
        {
            // Because the id is an unsigned byte, every id from 0 up to 8 counts as single-byte.
            return propertyId <= LastSingleBytePropertyId;
        }

        private static bool IsDoubleByteProperty(byte propertyId)
        {
            return propertyId >= FirstDoubleBytePropertyId && propertyId <= LastDoubleBytePropertyId;
        }

        public static bool IsSimulated(
            byte propertyId,
            PropertyType propertyType)
        {
            if (IsSingleByteProperty(propertyId) || IsDoubleByteProperty(propertyId))
            {
                return true;
            }
            return false;
        }
        public static bool ReadProperty(
            ConfigurationCharacteristicMock charMock,
            byte propertyId,
            ref byte[] dataValue)
        {
            if (IsSingleByteProperty(propertyId) || IsDoubleByteProperty(propertyId))
            {
                // The read does not check the length of the stored value and returns it as stored.
                dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                return true;
            }
            return false;
        }
        public static bool WriteProperty(
            ConfigurationCharacteristicMock charMock,
            byte propertyId,
            byte[] dataValue)
        {
            if (IsSingleByteProperty(propertyId))
            {
                // Only the first byte is kept, so writing 0x05 0x06 to id 3 stores 0x05.
                charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue.SubArray(0, 1));
                return true;
            }
            if (IsDoubleByteProperty(propertyId))
            {
                // Only the first two bytes are kept, so writing three bytes to id 130 stores the
                // first two.
                charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue.SubArray(0, 2));
                return true;
            }
            return false;
        }

    }
}
