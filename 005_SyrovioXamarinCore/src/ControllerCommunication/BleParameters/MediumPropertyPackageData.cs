/*
 * Fixed 20-byte package with a 3-byte header and 17 data bytes. Address and PackageSize become
 * plain properties, so they no longer touch buffer bytes 3 to 7.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    public class MediumPropertyPackageData : PropertyPackageData
    {
        public MediumPropertyPackageData(byte[] data)
        {
            Init();
            // CopyTo throws on input longer than 20 bytes, and shorter input leaves the remaining
            // bytes zero.
            data.CopyTo(_buffer, 0);
        }

        public MediumPropertyPackageData()
        {
            Init();
        }

        public override uint Address { get; set; }

        public override byte PackageSize { get; set; }

        private void Init()
        {
            HeaderSize = 3;
            DataSize = 17;

            _buffer = new byte[this.HeaderSize + DataSize];
        }
    }
}
