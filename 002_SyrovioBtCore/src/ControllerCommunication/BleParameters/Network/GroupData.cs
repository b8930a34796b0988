/*
 * Represents the 3-byte network-topic parameter 9. Byte 0 holds the ZIndex given to the
 * constructor, and bytes 1 and 2 are read back as input and output peripheral values.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class GroupData : PcsParameter<byte[]>
    {
        public const int PackageSize = 3;

        public GroupData(IPcsParameterHandler parameterHandler, byte zIndex = 0) : base(
            new ParameterMetaData((byte)TopicIds.Network, 9, (byte)PropertyType.Medium,
                nameof(GroupData),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
            // Written into Data[0], so the index is part of the payload from construction on.
            ZIndex = zIndex;
        }
        public byte ZIndex { get => Data[0]; set => Data[0] = value; }
        public byte InputPeripherals => Data[1];
        public byte OutputPeripherals => Data[2];
    }
}
