/*
 * Reads network-topic parameter 11 into a 16-byte buffer. Byte 0 supplies the type and the flag
 * bits, and the 12 bytes from offset 1 are turned into the name through StringUtils.
 */
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class PeripheralInfo : PeripheralGenericData
    {
        public const int PackageSize = 16;
        public const int PeripheralNameSize = 12;

        public PeripheralInfo(IPcsParameterHandler parameterHandler, byte zIndex = 0, byte gIndex = 0) : base(
            parameterHandler, 11, PackageSize, zIndex, gIndex)
        {
        }
        public PeripheralType Type => (PeripheralType)Data[0];
        private byte[] NameData
        {
            get => Data.Skip(1).Take(PeripheralNameSize).ToArray();
        }
        public string Name
        {
            get => StringUtils.BytesToString(NameData);
        }
        /// <summary>
        /// Flags come from BitUtils.IsBitSet on byte 0: bit 1 selects wired, bit 2 input and bit 4
        /// sleepy. The wireless and output flags are negations, so within each pair exactly one is
        /// true.
        /// </summary>
        public bool IsWired => BitUtils.IsBitSet(Data[0], 1);
        public bool IsWireless => !IsWired;

        public bool IsInput => BitUtils.IsBitSet(Data[0], 2);
        public bool IsOutput => !IsInput;
        public bool IsSleepy => BitUtils.IsBitSet(Data[0], 4);
        public PeripheralConnectionType PeripheralConnectionType => IsWired ? PeripheralConnectionType.Wired : PeripheralConnectionType.Wireless;
    }
}
