/*
 * Reads network-topic parameter 12 into a 17-byte buffer created by PeripheralGenericData. It
 * exposes a 16-bit node id at offset 0, a 6-byte MAC address at 2, a version byte at 8 and 6
 * vendor bytes at 9.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class PeripheralData : PeripheralGenericData
    {
        public const int PackageSize = 17;
        public const int MacAddressSize = 6;
        public const int VendorSize = 6;

        public PeripheralData(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) : base(parameterHandler, 12, PackageSize,
            zIndex, gIndex)
        {
        }

        public uint NodeId => System.BitConverter.ToUInt16(Data, 0);
        public byte[] MacAddress => Data.Skip(2).Take(MacAddressSize).ToArray();
        public byte Version => Data[8];
        public byte[] Vendor => Data.Skip(9).Take(VendorSize).ToArray();
    }
}
