/*
 * Models a property package with an 8-byte header followed by a payload of variable length. The
 * buffer length itself defines the payload size. Setting Data rebuilds the buffer and records the
 * new length in the PackageSize header byte.
 */
using System.Linq;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    public class LongPropertyPackageData : PropertyPackageData
    {
        public LongPropertyPackageData(byte[] data, byte packageSize)
        {
            HeaderSize = 8;
            // Take stops at the end of data, so input shorter than header plus packageSize gives a
            // shorter buffer.
            _buffer = data.Take(HeaderSize + packageSize).ToArray();
        }
        public LongPropertyPackageData()
        {
            HeaderSize = 8;
            _buffer = new byte[HeaderSize];
        }

        public override byte[] Data
        {
            get { return _buffer.Skip(HeaderSize).ToArray(); }
            set
            {
                if (value != null)
                {
                    _buffer = _buffer.Take(HeaderSize).Concat(value).ToArray();
                    // The byte cast wraps large lengths: a 300-byte payload records 44.
                    PackageSize = (byte) value.Length;
                }
                else
                {
                    _buffer = _buffer.Take(HeaderSize).ToArray();
                    PackageSize = 0;
                }
            }
        }

        public override byte DataSize
        {
            get { return (byte)(_buffer.Length - HeaderSize); }
        }
    }
}
