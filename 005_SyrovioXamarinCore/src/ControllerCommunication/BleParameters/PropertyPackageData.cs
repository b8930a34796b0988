/*
 * Base for property packages exchanged as raw bytes. Byte 0 holds the topic, byte 1 the property
 * id, byte 2 the flags, byte 3 the package size and bytes 4 to 7 the address. After the header
 * come the data bytes. Subclasses choose HeaderSize and DataSize and allocate the buffer. Every
 * accessor here reads or writes that shared array directly.
 */
using System;
using System.Linq;
using Syrovio.Xamarin.Core.Common.Utils;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    public abstract class PropertyPackageData
    {
        /// <summary>
        /// The base constructor leaves this null, so each subclass constructor must assign it
        /// before any accessor runs.
        /// </summary>
        protected byte[] _buffer;

        public virtual byte[] Buffer => _buffer;

        public virtual byte DataSize { get; protected set; } = 8;

        public byte HeaderSize { get; protected set; } = 4;


        protected PropertyPackageData()
        {
        }

        public virtual TopicIds TopicId
        {
            get { return (TopicIds) _buffer[0]; }
            set { _buffer[0] = (byte) value; }
        }

        public virtual byte PropertyId
        {
            get { return _buffer[1]; }
            set { _buffer[1] = value; }
        }

        public bool ReadOnly => !ReadAndWrite;

        /// <summary>
        /// Flag bits: bit 0 marks read/write or a change request, bit 1 validity, bit 2 is set when
        /// not implemented, and bit 3 is set when more packets follow.
        /// </summary>
        private byte Flags
        {
            get { return _buffer[2]; }
            set { _buffer[2] = value; }
        }

        public bool ReadAndWrite => BitUtils.IsBitSet(Flags, 0);

        public bool SelectTopicForRead
        {
            // Selecting a topic for read clears flag bit 0, while ChangeValue true sets it.
            set { ChangeValue = !value; }
        }

        public bool IsLastPacket
        {
            get { return !BitUtils.IsBitSet(Flags, 3); }
            // Bit 3 is inverted, so marking the last packet resets it.
            set { Flags = value ? BitUtils.ResetBit(Flags, 3) : BitUtils.SetBit(Flags, 3); }
        }

        public bool ChangeValue
        {
            set { Flags = value ? BitUtils.SetBit(Flags, 0) : BitUtils.ResetBit(Flags, 0); }
        }

        public virtual byte[] Data
        {
            // Returns a new copy each time, so editing the result leaves the buffer unchanged.
            get { return _buffer.Skip(HeaderSize).ToArray(); }
            set
            {
                if (value != null)
                {
                    var dataIndex = 0;
                    // Fills the whole data area. With 8 data bytes and a 3-byte value, bytes 0 to
                    // 2 are copied and the other 5 are zeroed. Value bytes beyond the area are
                    // dropped.
                    for (var index = HeaderSize; index < _buffer.Length; index++)
                    {
                        if (dataIndex < value.Length)
                            _buffer[index] = value[dataIndex];
                        else
                            _buffer[index] = 0;

                        dataIndex++;
                    }
                }
                else
                {
                    for (var index = HeaderSize; index < _buffer.Length; index++)
                    {
                        _buffer[index] = 0;
                    }
                }
            }
        }

        public virtual uint Address
        {
            // Uses the platform's native byte order and needs a buffer of at least 8 bytes.
            get { return BitConverter.ToUInt32(_buffer, 4); }
            set
            {
                var addressBytes = BitConverter.GetBytes(value);
                _buffer[4] = addressBytes[0];
                _buffer[5] = addressBytes[1];
                _buffer[6] = addressBytes[2];
                _buffer[7] = addressBytes[3];
            }
        }

        public virtual byte PackageSize
        {
            get { return _buffer[3]; }
            set { _buffer[3] = value; }
        }

        public bool IsValid => BitUtils.IsBitSet(Flags, 1);

        public bool IsImplemented => !BitUtils.IsBitSet(Flags, 2);

        public int GetZeroIndex()
        {
            // Each Data access builds a fresh payload copy. The loop returns the index of the
            // first zero byte, or -1 if there is none.
            for (var index = 0; index < Data.Length; index++)
            {
                if (Data[index] == 0x0)
                    return index;
            }

            return -1;
        }

        public static implicit operator byte[](PropertyPackageData propertyPackageData)
        {
            // Hands out the live buffer rather than a copy, so writes to the array change the
            // package.
            return propertyPackageData._buffer;
        }
    }
}
