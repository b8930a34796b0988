/*
 * Simulates the RTC time topic in demo mode. Init seeds stored configuration arrays. ReadProperty
 * answers either from those arrays or from the current system clock, and WriteProperty stores the
 * writable properties back. Init must run before a DateTimeUTC read, because that read patches
 * bytes 0 to 6 of the stored array and so needs one with at least seven bytes. Clock values are
 * taken at each read, so consecutive reads advance with real time.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class RtcTimeMock
    {
        private static TopicIds _topicId = TopicIds.RtcTime;

        /// <summary>
        /// Seeds zeroed 17-byte arrays for the three writable properties; only the date-time
        /// configuration gets non-zero content.
        /// </summary>
        public static void Init(ControllerDataMock ctrlData)
        {
            var bytes = new byte[17];
            //DateTimeConfig Bytes 7+8
            bytes[7] = (byte)RtcTime.TimeZoneOffsetTimeInDh();
            bytes[8] = (byte)63;
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)RtcTimePropertyIds.DateTimeUTC, bytes);

            //SummerTimeConfiguration Bytes
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)RtcTimePropertyIds.SummerTimeConfiguration, new byte[17]);

            //Localization Bytes
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)RtcTimePropertyIds.Localization, new byte[17]);
        }

        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            // propertyType is not consulted; these five ids are exactly the ones ReadProperty
            // handles.
            return propertyId == (byte)RtcTimePropertyIds.DateTimeUTC ||
                   propertyId == (byte)RtcTimePropertyIds.SummerTimeConfiguration ||
                   propertyId == (byte)RtcTimePropertyIds.CurrentLocalTime ||
                   propertyId == (byte)RtcTimePropertyIds.Localization ||
                   propertyId == (byte)RtcTimePropertyIds.Status;
        }

        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            switch (propertyId)
            {
                case (byte)RtcTimePropertyIds.DateTimeUTC:
                    {
                        // Only the first seven bytes are refreshed. Bytes 7 onward keep the stored
                        // configuration, including values stored through WriteProperty.
                        dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                        var time = DateTime.UtcNow;
                        // The year is sent as its offset from 2000 in one byte. DayOfWeek uses
                        // .NET numbering, with Sunday as 0 and Saturday as 6.
                        dataValue[0] = (byte)(time.Year - 2000);
                        dataValue[1] = (byte)time.Month;
                        dataValue[2] = (byte)time.Day;
                        dataValue[3] = (byte)time.DayOfWeek;
                        dataValue[4] = (byte)time.Hour;
                        dataValue[5] = (byte)time.Minute;
                        dataValue[6] = (byte)time.Second;
                        break;
                    }

                case (byte)RtcTimePropertyIds.SummerTimeConfiguration:
                    {
                        dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                        break;
                    }

                case (byte)RtcTimePropertyIds.CurrentLocalTime:
                    {
                        var time = DateTime.Now;
                        // Same layout as DateTimeUTC but in local time. Byte 7 is 4 during
                        // daylight saving time and 0 otherwise.
                        dataValue = new byte[8];
                        dataValue[0] = (byte)(time.Year - 2000);
                        dataValue[1] = (byte)time.Month;
                        dataValue[2] = (byte)time.Day;
                        dataValue[3] = (byte)time.DayOfWeek;
                        dataValue[4] = (byte)time.Hour;
                        dataValue[5] = (byte)time.Minute;
                        dataValue[6] = (byte)time.Second;
                        dataValue[7] = time.IsDaylightSavingTime() ? (byte)4 : (byte)0;
                        break;
                    }

                case (byte)RtcTimePropertyIds.Localization:
                    {
                        dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                        break;
                    }

                case (byte)RtcTimePropertyIds.Status:
                    {
                        // Four bytes with only the daylight saving flag in byte 0; the rest stay
                        // zero.
                        dataValue = new byte[4];
                        dataValue[0] = DateTime.Now.IsDaylightSavingTime() ? (byte)4 : (byte)0;
                        break;
                    }

                default:
                    return false;
            }

            return true;
        }

        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            // CurrentLocalTime and Status are derived from the clock, so writes to them fall
            // through to false.
            switch (propertyId)
            {
                case (byte)RtcTimePropertyIds.DateTimeUTC:
                case (byte)RtcTimePropertyIds.SummerTimeConfiguration:
                case (byte)RtcTimePropertyIds.Localization:
                    {
                        // Stored as given. A later DateTimeUTC read writes into bytes 0 to 6 of
                        // whatever array was stored, so it needs at least seven bytes.
                        charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
                        break;
                    }

                default:
                    return false;
            }

            return true;
        }
    }
}
