/*
 * Handles network-topic parameter 11 in a 14-byte buffer. The first two bytes are ZIndex and
 * GIndex, and the remaining 12 bytes hold the name.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class PeripheralName : PeripheralGenericData
    {
        public const int PackageSize = 14;
        public const int PeripheralNameSize = 12;

        public PeripheralName(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) : base(
            parameterHandler, 11, PackageSize, zIndex, gIndex)
        {
        }
        private byte[] NameData
        {
            get => Data.Skip(2).Take(PeripheralNameSize).ToArray();
        }
        public string Name
        {
            get => StringUtils.BytesToString(NameData);
            // Setting Name replaces Data with the two index bytes followed by the encoded name.
            // The buffer length therefore follows the encoded name instead of staying at 14.
            set => Data = new[] { ZIndex, GIndex }.Concat(StringUtils.StringToBytes(value)).ToArray();
        }
    }
}
