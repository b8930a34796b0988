/*
 * Represents the 3-byte network-topic parameter 15. The constructor writes a period into byte 0
 * and a node type into byte 1. RfChannel and Panid read the same buffer back, as a byte at offset
 * 0 and a 16-bit value at offsets 1 and 2.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class JoiningState: PcsParameter<byte[]>
    {
        public const int PackageSize = 3;

        public JoiningState(IPcsParameterHandler parameterHandler, byte period = 0, NodeType nodeType = NodeType.Controller) : base(
            new ParameterMetaData((byte)TopicIds.Network, 15, (byte)PropertyType.Medium,
                nameof(JoiningState),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
            Period = period;
            NodeType = nodeType;
        }
        public byte Period { get => Data[0]; set => Data[0] = value; }
        public NodeType NodeType { get => (NodeType)Data[1]; set => Data[1] = (byte)value; }
        public byte RfChannel => Data[0];
        public int Panid => System.BitConverter.ToUInt16(Data, 1);
    }
}
