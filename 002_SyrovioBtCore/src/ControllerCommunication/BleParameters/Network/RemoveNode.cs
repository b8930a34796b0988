/*
 * Builds the 3-byte network-topic parameter 18 from a ZIndex in byte 0 and a GIndex in byte 1.
 * Result reads byte 0 as a RemoveNodeResult.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class RemoveNode: PcsParameter<byte[]>
    {
        public const int PackageSize = 3;

        public RemoveNode(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) : base(
            new ParameterMetaData((byte)TopicIds.Network, 18, (byte)PropertyType.Medium,
                nameof(RemoveNode),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
            ZIndex = zIndex;
            GIndex = gIndex;
        }
        public byte ZIndex { get => Data[0]; set => Data[0] = value; }
        public byte GIndex { get => Data[1]; set => Data[1] = value; }
        /// <summary>
        /// A GIndex of 255 denotes a controller, and any other value denotes a peripheral.
        /// </summary>
        public NodeType NodeType => GIndex == 255 ? NodeType.Controller : NodeType.Peripheral;
        public RemoveNodeResult Result => (RemoveNodeResult) Data[0];
    }
}
