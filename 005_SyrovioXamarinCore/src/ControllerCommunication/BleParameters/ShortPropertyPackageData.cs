/*
 * Fixed 12-byte package: the full 8-byte header, including the address, followed by 4 data bytes.
 */
using System.Linq;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    public sealed class ShortPropertyPackageData : PropertyPackageData
    {
        public ShortPropertyPackageData(byte[] data) : this()
        {
            // this() sets the sizes first. Input is then cut to 12 bytes, and shorter input gives
            // a shorter buffer.
            _buffer = data.Take(HeaderSize + DataSize).ToArray();
        }

        public ShortPropertyPackageData()
        {
            HeaderSize = 8;
            DataSize = 4;

            _buffer= new byte [this.HeaderSize + DataSize];
        }
    }
}
