/*
 * Simulates the extended configuration-parameter topic for demo controllers, keeping each
 * property's value as a byte array in the storage of the controller mock. Init seeds ids 0 to 4
 * with fixed defaults, and ReadProperty and WriteProperty then return and replace them. The
 * switch-off delay id also supports the Medium property type. A Medium read returns the stored
 * values joined in id order, and a Medium write splits a packed buffer back into ids 0 to 4. Ids
 * outside the handled cases return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class ConfigurationParameterExtendedMock
    {
        /// <summary>
        /// Topic id under which every value in this class is stored and looked up.
        /// </summary>
        private static TopicIds _topicId = TopicIds.ConfigurationParameterExtended;

        /// <summary>
        /// Only enum values below this bound take part in the bulk read.
        /// </summary>
        private const byte PropertyIdLimit = 16;

        public static void Init(ControllerDataMock ctrlData)
        {
            byte propertyId = 0;
            // Each default is encoded with an explicit byte width: two bytes for ids 0 and 2, and
            // one byte for the boolean flags at ids 1 and 3.
            var data = ByteUtils.ToBytes((ushort) 900, 2);
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, propertyId, data);

            propertyId = 1;
            data = ByteUtils.ToBytes(true, 1);
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, propertyId, data);

            propertyId = 2;
            data = ByteUtils.ToBytes(80, 2);
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, propertyId, data);

            propertyId = 3;
            data = ByteUtils.ToBytes(true, 1);
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, propertyId, data);

            propertyId = 4;
            // Id 4 gets its width from the conversion of the shared default groups value, not from
            // a fixed count.
            data = ByteUtils.ToBytes(Constants.DefaultConfigurationValues.DayLightRegulationGroups);
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, propertyId, data);
        }

        public static bool IsSimulated(
            byte propertyId,
            PropertyType propertyType)
        {
            switch ((ConfigurationParameterPropertyIdExtendedPropertyIds) propertyId)
            {
                case ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.MotionDetection:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulation:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulationGroups:
                    return true;
            }
            return false;
        }
        public static bool ReadProperty(
            ConfigurationCharacteristicMock charMock,
            byte propertyId,
            ref byte[] dataValue)
        {
            switch ((ConfigurationParameterPropertyIdExtendedPropertyIds) propertyId)
            {
                case ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime:
                    // For a Short access the switch-off delay id acts as one property, and for
                    // Medium it stands for the whole packed block. Any other type breaks out of
                    // the switch, so the method returns false.
                    if (charMock.PropertyType == PropertyType.Short)
                    {
                        dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                        return true;
                    }
                    else if (charMock.PropertyType == PropertyType.Medium)
                    {
                        // The incoming dataValue is replaced by the packed block built from
                        // storage.
                        dataValue = BulkReadByte(charMock, dataValue);
                        return true;
                    }
                    break;
                case ConfigurationParameterPropertyIdExtendedPropertyIds.MotionDetection:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulation:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulationGroups:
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
            switch ((ConfigurationParameterPropertyIdExtendedPropertyIds) propertyId)
            {
                case ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime:
                    if (charMock.PropertyType == PropertyType.Short)
                    {
                        // Only the first two bytes are kept, so writing 0x01 0x02 0x03 stores 0x01
                        // 0x02.
                        charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue.SubArray(0, 2));
                        return true;
                    }
                    else if (charMock.PropertyType == PropertyType.Medium)
                    {
                        BulkWriteByte(charMock, dataValue);
                        return true;
                    }
                    break;
                case ConfigurationParameterPropertyIdExtendedPropertyIds.MotionDetection:
                case ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulation:
                    // These flags keep only their first byte, so a longer buffer is cut to one
                    // byte.
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue.SubArray(0, 1));
                    return true;
                case ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue:
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue.SubArray(0, 2));
                    return true;
                case ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulationGroups:
                    // The groups value is stored whole, without trimming.
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the packed block by appending each stored value in ascending id order, then keeps
        /// at most the first 17 bytes. A shorter total is returned whole, and a longer one is cut
        /// at byte 17.
        /// </summary>
        static byte[] BulkReadByte(ConfigurationCharacteristicMock charMock, byte[] data)
        {
            byte[] socket = new byte[0];
            foreach (byte propertyId in GetConfigurationParameterExtendedPropertyIds())
            {
                byte[] dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                socket = socket.Concat(dataValue).ToArray();
            }
            return socket.Take(17).ToArray();
        }

        /// <summary>
        /// Unpacks a buffer laid out as id 0 in bytes 0–1, id 1 in byte 2, id 2 in bytes 3–4, id 3
        /// in byte 5 and id 4 in bytes 6–9, writing the ids in that order.
        /// </summary>
        static void BulkWriteByte(ConfigurationCharacteristicMock charMock, byte[] data)
        {
            try
            {
                charMock.SetDataForTopicIdAndPropertyId(_topicId, 0, data.SubArray(0, 2));
                charMock.SetDataForTopicIdAndPropertyId(_topicId, 1, data.SubArray(2, 1));
                charMock.SetDataForTopicIdAndPropertyId(_topicId, 2, data.SubArray(3, 2));
                charMock.SetDataForTopicIdAndPropertyId(_topicId, 3, data.SubArray(5, 1));
                charMock.SetDataForTopicIdAndPropertyId(_topicId, 4, data.SubArray(6, 4));
            }
            catch (Exception e)
            {
                // A failing step is logged and not rethrown. Ids written before the failure keep
                // their new values, later ids keep their old values, and WriteProperty still
                // returns true.
                Logger.Current.Exception("BulkWriteByte", e);
            }
        }

        /// <summary>
        /// Yields the enum's values below PropertyIdLimit in ascending order, which sets the order
        /// of the packed block.
        /// </summary>
        private static IEnumerable<byte> GetConfigurationParameterExtendedPropertyIds()
        {
            return Enum.GetValues(typeof(ConfigurationParameterPropertyIdExtendedPropertyIds))
                .Cast<byte>().Where(id => id < PropertyIdLimit)
                .OrderBy(id => id);
        }
    }
}
