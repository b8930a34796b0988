/*
 * Holds a controller's name in a 16-byte medium-type network parameter: byte 0 carries the Z
 * index, and the remaining bytes are decoded as the name text.
 */
using System.Linq;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class ControllerName : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;

        public ControllerName(IPcsParameterHandler parameterHandler, byte zIndex = 0)
            : base(new ParameterMetaData(TopicIds.Network, (byte)NetworkPropertyIds.ControllerName, PropertyType.Medium, nameof(ControllerName)),
                parameterHandler, new byte[PackageSize])
        {
            ZIndex = zIndex;
        }

        public byte ZIndex
        {
            get => Data[0];
            set => Data[0] = value;
        }

        public string Name
        {
            get => StringUtils.BytesToString(Data.Skip(1).Take(Data.Length - 1).ToArray());

            // ZIndex is read before Data is replaced, so the index is kept; the new array is one
            // byte longer than the encoded name, whatever its size.
            set => Data = new[] { ZIndex }.Concat(StringUtils.StringToBytes(value)).ToArray();
        }
    }
}
