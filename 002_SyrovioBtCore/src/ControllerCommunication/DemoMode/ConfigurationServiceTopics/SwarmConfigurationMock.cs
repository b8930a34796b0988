/*
 * Seeds the swarm properties 0..9 from the controller's default configuration as 4-byte values. It
 * serves them either one by one or packed into a 17-byte medium bulk page. The bulk read gathers
 * each stored value into the page, and the bulk write splits a page back into separate properties.
 * Both go through BulkLayout, whose entry index is also the property id.
 */
using System;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics
{
    /// <summary>
    /// Swarm topic of the simulated controller: the short properties 0..9 one by one, and property 0 read or
    /// written as the medium bulk page (enable, area, room, zone, trigger zones (4 bytes), motion detection,
    /// central on and central off commands, repeat message, RTC sync).
    /// </summary>
    public static class SwarmConfigurationMock
    {
        private static TopicIds _topicId = TopicIds.Swarm;

        private const int BulkPackageSize = 17;

        // bulk page offset and size of each property, in property id order
        private static readonly (int offset, int size)[] BulkLayout =
        {
            (0, 1), (1, 1), (2, 1), (3, 1), (4, 4), (8, 1), (9, 1), (10, 1), (11, 1), (12, 1)
        };

        public static void Init(ControllerDataMock ctrlData)
        {
            var conf = ctrlData.DefaultConfiguration;
            Set(ctrlData, SwarmPropertyIds.Enable, conf.SwarmEnable.ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.Area, conf.SwarmArea.ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.Room, conf.SwarmRoom.ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.Zone, conf.SwarmZone.ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.TriggerZonesBitmask, conf.SwarmTriggerZones.ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.MotionDetectionCommand, ((byte)conf.SwarmMdCmd).ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.CentralOnCommand, ((byte)conf.SwarmCentralOnCmd).ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.CentralOffCommand, ((byte)conf.SwarmCentralOffCmd).ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.RepeatMessage, conf.SwarmRepeatMessage.ToBytes(4));
            Set(ctrlData, SwarmPropertyIds.RtcSync, conf.SwarmRtcSync.ToBytes(4));
        }

        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            // Ids 0 through RtcSync are simulated; the property type does not change the result.
            return propertyId <= (byte)SwarmPropertyIds.RtcSync;
        }

        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            if (!IsSimulated(propertyId, charMock.PropertyType))
            {
                return false;
            }

            if (propertyId == (byte)SwarmPropertyIds.ConfigurationBulk && charMock.PropertyType == PropertyType.Medium)
            {
                dataValue = new byte[BulkPackageSize];
                // Copies the first size bytes of each stored value: trigger zones (id 4) fill
                // bytes 4-7, and motion detection (id 5) fills byte 8.
                for (byte id = 0; id < BulkLayout.Length; id++)
                {
                    var (offset, size) = BulkLayout[id];
                    charMock.GetDataForTopicIdAndPropertyId(_topicId, id).Take(size).ToArray().CopyTo(dataValue, offset);
                }

                return true;
            }

            dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
            return true;
        }

        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            if (!IsSimulated(propertyId, charMock.PropertyType))
            {
                return false;
            }

            if (propertyId == (byte)SwarmPropertyIds.ConfigurationBulk && charMock.PropertyType == PropertyType.Medium)
            {
                for (byte id = 0; id < BulkLayout.Length; id++)
                {
                    var (offset, size) = BulkLayout[id];
                    // Each property is rebuilt as a fresh 4-byte value, with its page bytes at the
                    // start and zeros after, so a one-byte field of 7 becomes 07 00 00 00; the
                    // page needs at least 13 bytes.
                    var data = new byte[4];
                    Array.Copy(dataValue, offset, data, 0, size);
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, id, data);
                }

                return true;
            }

            // Any other simulated id, or id 0 on a short characteristic, stores the payload as
            // written.
            charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
            return true;
        }

        private static void Set(ControllerDataMock ctrlData, SwarmPropertyIds propertyId, byte[] data)
        {
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, data);
        }
    }
}
