/*
 * Wraps one 17-byte block of the network controllers data. Byte 0 selects the block, and each
 * later position is decoded on request, either into PB and PIR synch types or into a controller
 * type.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class ControllersList : PcsParameter<byte[]>
    {
        public const int PackageSize = 17;

        public ControllersList(IPcsParameterHandler parameterHandler, byte blockIndex = 0)
            : base(new ParameterMetaData(TopicIds.Network, (byte)NetworkPropertyIds.ControllersDataBlock, PropertyType.Medium, nameof(ControllersList)),
                parameterHandler, new byte[PackageSize])
        {
            BlockIndex = blockIndex;
        }

        public byte BlockIndex
        {
            get => Data[0];
            set => Data[0] = value;
        }

        public SynchType GetPbSynchType(int index)
        {
            return ControllerSynch.GetPbSynchTypeFromByte(GetSynchTypeByte(index));
        }

        public SynchType GetPirSynchType(int index)
        {
            return ControllerSynch.GetPirSynchTypeFromByte(GetSynchTypeByte(index));
        }

        /// <summary>
        /// Only positions 1 to 7 are read. Position 0, which is the block index, and any position
        /// from 8 up yield 0, and that 0 is still passed to the ControllerSynch decoders.
        /// </summary>
        private byte GetSynchTypeByte(int index)
        {
            if ((index > 0) && (index < 8))
            {
                return Data[index];
            }

            return 0;
        }

        /// <summary>
        /// Unlike the synch lookup, this reads Data[index] with no range check, so an index past
        /// the array throws; byte values 1 to 4 map to the four known types and any other value,
        /// including 0, gives Unknown.
        /// </summary>
        public ControllerTypes GetControllerType(int index)
        {
            if (Data[index] == 1)
            {
                return ControllerTypes.LuxEyeDali;
            }

            if (Data[index] == 2)
            {
                return ControllerTypes.LuxEyeSwitch;
            }

            if (Data[index] == 3)
            {
                return ControllerTypes.DaliEcoBt;
            }

            if (Data[index] == 4)
            {
                return ControllerTypes.DaliAcuBt;
            }

            return ControllerTypes.Unknown;
        }
    }
}
