/*
 * Builds the 3-byte network-topic parameter 16 from an RF channel in byte 0 and a PAN id in bytes
 * 1 and 2, low byte first. Result reads byte 0 as a JoiningNetworkNodeResult.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class JoinNetwork : PcsParameter<byte[]>
    {
        public const int PackageSize = 3;

        public JoinNetwork(IPcsParameterHandler parameterHandler, byte rfChannel = 0, int panid = 0) : base(
            new ParameterMetaData((byte)TopicIds.Network, 16, (byte)PropertyType.Medium,
                nameof(JoinNetwork),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
            RfChannel = rfChannel;
            Panid = panid;
        }
        public byte RfChannel { get => Data[0]; set => Data[0] = value; }
        public int Panid
        {
            get => System.BitConverter.ToUInt16(Data, 1);
            // GetBytes on an int yields four bytes, and reversing them on a big-endian host puts
            // the low byte first. Only the two lowest bytes are kept, so bits above 16 are
            // dropped: for example, 0x1234 gives Data[1] = 0x34 and Data[2] = 0x12.
            set
            {
                var panIdBytes = System.BitConverter.GetBytes(value);
                if (!System.BitConverter.IsLittleEndian)
                {
                    panIdBytes = panIdBytes.Reverse().ToArray();
                }

                Data[1] = panIdBytes[0];
                Data[2] = panIdBytes[1];
            }

        }

        public JoiningNetworkNodeResult Result => (JoiningNetworkNodeResult)Data[0];
    }
}
