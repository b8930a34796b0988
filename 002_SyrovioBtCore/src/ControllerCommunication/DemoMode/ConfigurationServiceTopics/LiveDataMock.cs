/*
 * Answers demo-mode reads of the live-data topic by building byte payloads from the mock
 * controller state held on the characteristic mock. IsSimulated tells the caller which property
 * ids this class handles. ReadProperty fills or replaces the caller's buffer for those ids and
 * returns false for any other id. Some cases allocate a new array, while others write only into
 * the buffer the caller passed, so the caller must supply one large enough for those ids.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class LiveDataMock
    {
        private static readonly TopicIds _topicId = TopicIds.LiveData;

        /// <summary>
        /// Only the property id decides the answer; propertyType is not consulted. The ids listed
        /// match the cases ReadProperty handles.
        /// </summary>
        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            switch (propertyId)
            {
                case (byte)LiveDataPropertyIds.ControllerErrors:
                case (byte)LiveDataPropertyIds.OperationTimerPower:
                case (byte)LiveDataPropertyIds.RtcLocalTime:
                case (byte)LiveDataPropertyIds.NumberOfLightSensors:
                case (byte)LiveDataPropertyIds.TwPresent:
                case (byte)LiveDataPropertyIds.LightSensorPresent:
                case (byte)LiveDataPropertyIds.BulkAccess:
                case (byte)LiveDataPropertyIds.GroupingState:
                case (byte)LiveDataPropertyIds.LightStatusGroups:
                case (byte)LiveDataPropertyIds.AddressingState:
                case (byte)LiveDataPropertyIds.ControllerHclState:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true after setting dataValue for a handled id; on false, dataValue is left as
        /// passed in.
        /// </summary>
        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            switch (propertyId)
            {
                case (byte)LiveDataPropertyIds.ControllerErrors:
                    // Four-byte reply with the error byte first and the other bytes left at zero.
                    dataValue = new byte[4];
                    dataValue[0] = charMock.ControllerData.ControllerErrors;
                    break;

                case (byte)LiveDataPropertyIds.OperationTimerPower:
                    // The length follows the size of the timer value's type, and the byte order
                    // follows BitConverter, which uses the machine's endianness.
                    var bytes = BitConverter.GetBytes(charMock.ControllerData.ElapsedTimeAfterSwitchOnInMinute);
                    dataValue = bytes;
                    break;

                case (byte)LiveDataPropertyIds.RtcLocalTime:
                    // Writes into the caller's buffer without reallocating, so it needs at least
                    // four bytes. The hour goes in the highest index, and byte 0 is 4 during
                    // daylight saving time, otherwise 0.
                    var time = DateTime.Now;
                    dataValue[3] = (byte)time.Hour;
                    dataValue[2] = (byte)time.Minute;
                    dataValue[1] = (byte)time.Second;
                    dataValue[0] = time.IsDaylightSavingTime() ? (byte)4 : (byte)0;
                    break;

                case (byte)LiveDataPropertyIds.NumberOfLightSensors:
                    // This case and the next three set only byte 0 of the caller's buffer; any
                    // other bytes keep what the caller put there.
                    dataValue[0] = charMock.ControllerData.VirtualDevices.InputCounter(Models.Enums.InputChannelType.LightSensor);
                    break;

                case (byte)LiveDataPropertyIds.TwPresent:
                    dataValue[0] = (byte)(charMock.ControllerData.VirtualDevices.HasTwActuator ? 1 : 0);
                    break;

                case (byte)LiveDataPropertyIds.LightSensorPresent:
                    dataValue[0] = (byte)(charMock.ControllerData.VirtualDevices.HasLightSensor ? 0 : 1);
                    break;

                case (byte)LiveDataPropertyIds.BulkAccess:
                    // Seventeen-byte snapshot that combines several single properties: error byte
                    // at index 2, light sensor count at 12 and a flag byte at 13. Untouched
                    // indices stay zero.
                    dataValue = new byte[13 + 4];
                    dataValue[2] = charMock.ControllerData.ControllerErrors;
                    dataValue[12] = charMock.ControllerData.VirtualDevices.InputCounter(Models.Enums.InputChannelType.LightSensor);

                    // Bit 0 is TW actuator present, and bit 1 uses the same light sensor encoding
                    // as the LightSensorPresent case. The grouping state is shifted to bit 3 and
                    // the addressing state to bit 4. With a TW actuator, a light sensor, grouping
                    // state 1 and addressing state 1, the value is 1 + 0 + 8 + 16 = 25.
                    var value = (charMock.ControllerData.VirtualDevices.HasTwActuator ? 1 : 0)
                                + ((charMock.ControllerData.VirtualDevices.HasLightSensor ? 0 : 1) << 1)
                                + (((int)charMock.ControllerData.GroupingState) << 3)
                                + (((int)charMock.ControllerData.AddressingState) << 4);

                    dataValue[13] = (byte)value;
                    break;

                case (byte)LiveDataPropertyIds.GroupingState:
                    dataValue[0] = (byte)charMock.ControllerData.GroupingState;
                    break;

                case (byte)LiveDataPropertyIds.AddressingState:
                    dataValue[0] = (byte)charMock.ControllerData.AddressingState;
                    break;

                case (byte)LiveDataPropertyIds.ControllerHclState:
                    dataValue = new byte[4];
                    dataValue[0] = 0; //currently active
                    dataValue[1] = 0; //file id
                    dataValue[2] = 0; //file weekday
                    break;

                case (byte)LiveDataPropertyIds.LightStatusGroups:
                    // The array comes straight from the controller mock and replaces the caller's
                    // buffer.
                    dataValue = charMock.ControllerData.GetLightStatusGroupsBytes();
                    break;

                default:
                    return false;
            }

            return true;
        }
    }
}
