/*
 * Maps a 16-byte configuration page onto seven 16-bit settings at the even offsets 0 to 12 of
 * Data. Each value is converted with BitConverter, so bytes are in the byte order of the running
 * platform. The buffer is the zeroed PackageSize array handed to the PcsParameter base, and the
 * properties only change bytes of Data in place.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class Configuration2ByteParametersPage : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;

        /// <summary>
        /// Registers the page under the Bulk2 configuration property, using the class name as the
        /// parameter name.
        /// </summary>
        public Configuration2ByteParametersPage(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.Bulk2, PropertyType.Medium, typeof(Configuration2ByteParametersPage).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {  }

        /// <summary>
        /// Example on a little-endian platform: setting 300 (0x012C) stores Data[0] = 0x2C and
        /// Data[1] = 0x01, and the getter reads those two bytes back as 300.
        /// </summary>
        public ushort StandByTime { get { return BitConverter.ToUInt16(Data, 0); } set { var bytes = BitConverter.GetBytes(value); Data[0] = bytes[0]; Data[1] = bytes[1]; } }
        public ushort TunableWhiteAfterPowerUp { get { return BitConverter.ToUInt16(Data, 2); } set { var bytes = BitConverter.GetBytes(value); Data[2] = bytes[0]; Data[3] = bytes[1]; } }
        public ushort MaxTwLevel { get { return BitConverter.ToUInt16(Data, 4); } set { var bytes = BitConverter.GetBytes(value); Data[4] = bytes[0]; Data[5] = bytes[1]; } }
        public ushort MinTwLevel { get { return BitConverter.ToUInt16(Data, 6); } set { var bytes = BitConverter.GetBytes(value); Data[6] = bytes[0]; Data[7] = bytes[1]; } }
        public ushort PhysicalMaxTwLevel { get { return BitConverter.ToUInt16(Data, 8); } set { var bytes = BitConverter.GetBytes(value); Data[8] = bytes[0]; Data[9] = bytes[1]; } }
        public ushort PhysicalMinTwLevel { get { return BitConverter.ToUInt16(Data, 10); } set { var bytes = BitConverter.GetBytes(value); Data[10] = bytes[0]; Data[11] = bytes[1]; } }
        public ushort MotionDetectionInhibitTime { get { return BitConverter.ToUInt16(Data, 12); } set { var bytes = BitConverter.GetBytes(value); Data[12] = bytes[0]; Data[13] = bytes[1]; } }
    }
}
