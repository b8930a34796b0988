/*
 * Holds the 17-byte network-topic parameter 14. Byte 0 is the flag for opening the network to
 * connections, and bytes 1 to 16 carry the network name, converted to and from text through
 * StringUtils.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class CreateNetwork : PcsParameter<byte[]>
    {
        public const int PackageSize = 17;
        public const int NetworkNameSize = 16;

        public CreateNetwork(IPcsParameterHandler parameterHandler) : base(
            new ParameterMetaData((byte)TopicIds.Network, 14, (byte)PropertyType.Medium,
                nameof(CreateNetwork),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }

        public bool IsOpenForConnection
        {
            get => Data[0] != 0;
            set => Data[0] = (byte)(value ? 1 : 0);
        }

        public byte RfChannel => Data[0];

        public int Panid => System.BitConverter.ToUInt16(Data, 1);

        public string Name
        {
            get => StringUtils.BytesToString(NameData);
            set => NameData = StringUtils.StringToBytes(value);
        }

        /// <summary>
        /// The setter writes the name bytes in place starting at byte 1. A null value leaves Data
        /// untouched, and input longer than 16 bytes is cut to 16. A shorter name gets one zero
        /// terminator after it: for example, 5 bytes fill bytes 1 to 5 and set byte 6 to 0, while
        /// the bytes after that keep their old values.
        /// </summary>
        private byte[] NameData
        {
            get => Data.Skip(1).Take(NetworkNameSize).ToArray();
            set
            {
                if (value == null)
                {
                    return;
                }

                int length = System.Math.Min(value.Length, NetworkNameSize);
                for (var i = 0; i < length; i++)
                {
                    Data[1 + i] = value[i];
                }
                if (length < NetworkNameSize)
                {
                    Data[1 + length] = 0;
                }
            }
        }
    }
}
