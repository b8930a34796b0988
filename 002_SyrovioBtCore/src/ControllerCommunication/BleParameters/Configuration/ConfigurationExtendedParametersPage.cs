/*
 * Gives named access to fields packed into one 16-byte page of the extended configuration topic
 * (property id 0). Each property reads or writes its bytes in place in Data, so several fields can
 * be changed before the page is sent as a whole.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class ConfigurationExtendedParametersPage : PcsParameter<byte[]>
    {
        /// <summary>
        /// Length of the page; the properties below use only bytes 0 to 5.
        /// </summary>
        public const int PackageSize = 16;

        public ConfigurationExtendedParametersPage(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameterExtended, 0, PropertyType.Medium, nameof(ConfigurationExtendedParametersPage), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public ushort SwitchOffDelayTime
        {
            get { return BitConverter.ToUInt16(Data, 0); }
            set
            {
                // With BitConverter on a little-endian machine, 300 (0x012C) is stored as byte 0 =
                // 0x2C and byte 1 = 0x01.
                var valueBytes = BitConverter.GetBytes(value);
                Data[0] = valueBytes[0];
                Data[1] = valueBytes[1];
            }
        }

        public bool MotionDetection
        {
            // Any non-zero byte reads as true; the setter writes exactly 1 or 0.
            get { return Data[2] > 0; }
            set { Data[2] = (byte)(value ? 1 : 0); }
        }

        public ushort RegulationValue
        {
            get { return BitConverter.ToUInt16(Data, 3); }
            set
            {
                var valueBytes = BitConverter.GetBytes(value);
                Data[3] = valueBytes[0];
                Data[4] = valueBytes[1];
            }
        }

        public bool DayLightRegulation
        {
            get { return Data[5] > 0; }
            set { Data[5] = (byte)(value ? 1 : 0); }
        }
    }
}
