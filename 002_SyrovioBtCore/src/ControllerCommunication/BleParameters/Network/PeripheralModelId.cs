/*
 * Reads network-topic parameter 13 into a 16-byte buffer set up by PeripheralGenericData. ModelId
 * returns up to 16 bytes taken from offset 9 onward.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class PeripheralModelId : PeripheralGenericData
    {
        public const int PackageSize = 16;
        public const int ModelIdSize = 16;

        public PeripheralModelId(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) : base(parameterHandler, 13, PackageSize,
            zIndex, gIndex)
        {
        }

        public byte[] ModelId => Data.Skip(9).Take(ModelIdSize).ToArray();
    }
}
