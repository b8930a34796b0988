/*
 * Defines three PcsParameter<byte[]> views whose properties read and write fixed offsets in a Data
 * buffer sized by each constructor. Each page passes ParameterMetaData with its topic id, subset,
 * property type, name and no stop condition. Flags are written as 1 or 0, and any non-zero byte
 * reads as true. Two-byte values go through BitConverter and so follow host byte order.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
    public class ConfigurationByteParametersPage : PcsParameter<byte[]>
    {
        /// <summary>
        /// The byte page allocates 17 bytes, but its properties use only offsets 0 to 15.
        /// </summary>
        public const int PackageSize = 17;

        public ConfigurationByteParametersPage(BleParameterHandling.IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, 0, PropertyType.Medium, nameof(ConfigurationByteParametersPage), StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public bool LsAutomaticSwitchOff
        {
            get { return Data[0] > 0; }
            set { Data[0] = (byte)(value ? 1 : 0); }
        }

        public bool LsAutomaticSwitchOn
        {
            get { return Data[1] > 0; }
            set { Data[1] = (byte)(value ? 1 : 0); }
        }

        public bool MdAutomaticSwitchOn
        {
            get { return Data[2] > 0; }
            set { Data[2] = (byte)(value ? 1 : 0); }
        }

        public bool StandByLevelState
        {
            get { return Data[3] > 0; }
            set { Data[3] = (byte)(value ? 1 : 0); }
        }

        public byte StandByLevel
        {
            get { return Data[4]; }
            set { Data[4] = value; }
        }

        public StatesAfterFailure StateAfterPowerFailure
        {
            // Enum casts here and below are unchecked; any byte value reads back as its number,
            // even if no member is defined for it.
            get { return (StatesAfterFailure)Data[5]; }
            set { Data[5] = (byte)value; }
        }

        public PushButtonBehaviours PushButtonBehaviour
        {
            get { return (PushButtonBehaviours)Data[6]; }
            set { Data[6] = (byte)value; }
        }

        public byte MaxLightLevel
        {
            get { return Data[7]; }
            set { Data[7] = value; }
        }

        public byte MinLightLevel
        {
            get { return Data[8]; }
            set { Data[8] = value; }
        }

        public byte SwitchOnMode
        {
            get { return Data[9]; }
            set { Data[9] = value; }
        }

        public byte SwitchOnLevel
        {
            get { return Data[10]; }
            set { Data[10] = value; }
        }

        public byte Tolerance
        {
            // Tolerance lives at offset 14 although it is declared before ErrorFilter (11), so
            // declaration order does not follow byte layout.
            get { return Data[14]; }
            set { Data[14] = value; }
        }

        public byte ErrorFilter
        {
            get { return Data[11]; }
            set { Data[11] = value; }
        }

        public bool PotiDisable
        {
            get { return Data[12] > 0; }
            set { Data[12] = (byte)(value ? 1 : 0); }
        }

        public TwDetectionModes TwDetectionMode
        {
            get { return (TwDetectionModes)Data[15]; }
            set { Data[15] = (byte)value; }
        }

        public bool PresentationMode
        {
            get { return Data[13] > 0; }
            set { Data[13] = (byte)(value ? 1 : 0); }
        }
    }

    public class ConfigurationExtendedParametersPage : PcsParameter<byte[]>
    {
        /// <summary>
        /// Sixteen bytes are allocated; only offsets 0 to 5 have properties.
        /// </summary>
        public const int PackageSize = 16;

        public ConfigurationExtendedParametersPage(BleParameterHandling.IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameterExtended, 0, PropertyType.Medium, nameof(ConfigurationExtendedParametersPage), StopCondition.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public ushort SwitchOffDelayTime
        {
            get { return BitConverter.ToUInt16(Data, 0); }
            set
            {
                // On a little-endian host, 300 (0x012C) is stored as Data[0] = 0x2C and Data[1] =
                // 0x01.
                var valueBytes = BitConverter.GetBytes(value);
                Data[0] = valueBytes[0];
                Data[1] = valueBytes[1];
            }
        }

        public bool MotionDetection
        {
            get { return Data[2] > 0; }
            set { Data[2] = (byte)(value ? 1 : 0); }
        }

        public ushort RegulationValue
        {
            // Stored unaligned at offsets 3–4, right after the MotionDetection byte.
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

    public class RtcTime : PcsParameter<byte[]>
    {
        /// <summary>
        /// Unlike the configuration pages, this uses the LiveData topic, subset 10 and the Short
        /// property type, over a 4-byte buffer.
        /// </summary>
        public RtcTime(BleParameterHandling.IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.LiveData, 10, PropertyType.Short, nameof(RtcTime), StopCondition.None, 8), parameterHandler, new byte[4])
        {
        }

        public byte Hours
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }

        public byte Minutes
        {
            get { return Data[1]; }
            set { Data[1] = value; }
        }

        public byte Seconds
        {
            get { return Data[2]; }
            set { Data[2] = value; }
        }

        public bool IsSummerTime
        {
            // IsSummerTime and IsActual share byte 3 as bits 0 and 1. Each setter rewrites only
            // its own bit through SetBit or ResetBit, so setting one keeps the other.
            get { return Data[3].IsBitSet(0); }
            set
            {
                if (value)
                    Data[3] = Data[3].SetBit(0);
                else
                    Data[3] = Data[3].ResetBit(0);
            }
        }

        public bool IsActual
        {
            get { return Data[3].IsBitSet(1); }
            set
            {
                if (value)
                    Data[3] = Data[3].SetBit(1);
                else
                    Data[3] = Data[3].ResetBit(1);
            }
        }
    }
}
