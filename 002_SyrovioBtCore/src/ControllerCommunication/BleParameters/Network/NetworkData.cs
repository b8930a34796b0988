/*
 * Decodes the 16-byte network-topic parameter 0 into read-only fields at fixed offsets. These are
 * the open flag at 0, the RF channel at 1, a 16-bit PAN id at 2, a 64-bit EPID at 4, the
 * controller count at 12 and a 16-bit data version at 14.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class NetworkData : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;
        public NetworkData(IPcsParameterHandler parameterHandler) : base(
            new ParameterMetaData((byte)TopicIds.Network, 0, (byte)PropertyType.Medium,
                nameof(NetworkData),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }

        public bool IsOpenForConnection => Data[0] != 0;
        public byte RfChannel => Data[1];
        public int Panid => System.BitConverter.ToUInt16(Data, 2);
        public ulong Epid => System.BitConverter.ToUInt64(Data, 4);
        public byte NumberOfControllers => Data[12];
        public int DataVersion => System.BitConverter.ToUInt16(Data, 14);
        /// <summary>
        /// A network counts as existing whenever the controller-count byte is non-zero.
        /// </summary>
        public bool IsNetworkExisting => NumberOfControllers > 0;
    }
}
