using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public abstract class PropertyPackageData
    {
        protected byte[] _buffer;

        /// <summary>
        /// Gets whole data packet
        /// </summary>
        public virtual byte[] Buffer => _buffer;

        /// <summary>
        /// Gets or sets topic Id
        /// </summary>
        public virtual TopicIds TopicId { get => (TopicIds)_buffer[0]; set => _buffer[0] = (byte)value; }

        /// <summary>
        /// Gets or sets property Id
        /// </summary>
        public virtual byte PropertyId { get => _buffer[1]; set => _buffer[1] = value; }

        /// <summary>
        /// Indicates whether read only or not
        /// </summary>
        public bool ReadOnly => !ReadAndWrite;

        /// <summary>
        /// Gets or sets flags
        /// </summary>
        private byte Flags { get => _buffer[2]; set => _buffer[2] = value; }

        /// <summary>
        /// Indicates whether read-write or read-only
        /// </summary>
        public bool ReadAndWrite => BitUtils.IsBitSet(Flags, 0);

        /// <summary>
        /// Select topic for read
        /// </summary>
        public bool SelectTopicForRead { set => ChangeValue = !value; }

        /// <summary>
        /// Gets or sets whether last packet is being sent or whether more packets will follow
        /// </summary>
        public bool IsLastPacket { get => !BitUtils.IsBitSet(Flags, 3); set => Flags = value ? BitUtils.ResetBit(Flags, 3) : BitUtils.SetBit(Flags, 3); }

        /// <summary>
        /// Gets or sets whether value is read-only or could be changed
        /// </summary>
        public bool ChangeValue { set => Flags = value ? BitUtils.SetBit(Flags, 0) : BitUtils.ResetBit(Flags, 0); }

        /// <summary>
        /// Gets or sets the data
        /// </summary>
        public virtual byte[] Data
        {
            get => _buffer.Skip(HeaderSize).ToArray();
            set
            {
                if (value != null)
                {
                    for (int i = HeaderSize, j = 0; i < _buffer.Length; i++, j++)
                    {
                        if (j < value.Length)
                        {
                            _buffer[i] = value[j];
                        }
                        else
                        {
                            _buffer[i] = 0;
                        }
                    }
                }
                else
                {
                    for (int i = HeaderSize; i < _buffer.Length; i++)
                    {
                        _buffer[i] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the dali address
        /// </summary>
        public virtual uint Address
        {
            get => BitConverter.ToUInt32(_buffer, 4);
            set
            {
                var arr = BitConverter.GetBytes(value);
                _buffer[4] = arr[0];
                _buffer[5] = arr[1];
                _buffer[6] = arr[2];
                _buffer[7] = arr[3];
            }
        }

        /// <summary>
        /// Gets or sets the packet size
        /// </summary>
        public virtual byte PackageSize { get => _buffer[3]; set => _buffer[3] = value; }

        /// <summary>
        /// Indicates whether the value is valid (false: the service is aborted)
        /// </summary>
        public bool IsValid => BitUtils.IsBitSet(Flags, 1);

        /// <summary>
        /// False if the value is not implemented in the device and the specified bits will be ignored (e.g. RGB)
        /// </summary>
        public bool IsImplemented => !BitUtils.IsBitSet(Flags, 2);

        /// <summary>
        /// Gets or sets the data size
        /// </summary>
        public virtual byte DataSize { get; protected set; } = 8;

        /// <summary>
        /// Gets or sets the header size
        /// </summary>
        public byte HeaderSize { get; protected set; } = 4;

        protected PropertyPackageData()
        {
        }

        public int GetZeroIndex()
        {
            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        #region operator

        public static implicit operator byte[](PropertyPackageData propertyPackageData)
        {
            return propertyPackageData._buffer;
        }

        #endregion operator
    }

    /// <summary>
    /// Short property data
    /// 12 bytes in total, 8 for the header and 4 for the data
    /// </summary>
    public sealed class ShortPropertyPackageData : PropertyPackageData
    {
        /// <summary>
        /// Create a new short property package data object based on the given byte array
        /// </summary>
        /// <param name="data">The byte array</param>
        public ShortPropertyPackageData(byte[] data) : this()
        {
            _buffer = data.Take(HeaderSize + DataSize).ToArray();
        }

        /// <summary>
        /// Create a new short property package data object
        /// </summary>
        public ShortPropertyPackageData()
        {
            HeaderSize = 8;
            DataSize = 4;

            _buffer = new byte[HeaderSize + DataSize];
        }
    }

    /// <summary>
    /// Medium property data
    /// 20 bytes in total, 3 for the header and 17 for the data
    /// </summary>
    public class MediumPropertyPackageData : PropertyPackageData
    {
        /// <summary>
        /// Create a new medium property package data object based on the given byte array
        /// </summary>
        /// <param name="data">The byte array</param>
        public MediumPropertyPackageData(byte[] data)
        {
            Init();
            data.CopyTo(_buffer, 0);
        }

        /// <summary>
        /// Create a new medium property package data object
        /// </summary>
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
            _buffer = new byte[HeaderSize + DataSize];
        }
    }

    /// <summary>
    /// Long property package data for variable size
    /// </summary>
    public class LongPropertyPackageData : PropertyPackageData
    {
        /// <summary>
        /// Create a new long property package data object based on the given byte array
        /// </summary>
        /// <param name="data">The byte array</param>
        /// <param name="packageSize">The package size</param>
        public LongPropertyPackageData(byte[] data, byte packageSize)
        {
            HeaderSize = 8;
            _buffer = data.Take(HeaderSize + packageSize).ToArray();
        }

        /// <summary>
        /// Create a new long property package data object
        /// </summary>
        public LongPropertyPackageData()
        {
            HeaderSize = 8;
            _buffer = new byte[HeaderSize];
        }

        /// <summary>
        /// Gets or sets the data
        /// </summary>
        public override byte[] Data
        {
            get => _buffer.Skip(HeaderSize).ToArray();
            set
            {
                if (value != null)
                {
                    _buffer = _buffer.Take(HeaderSize).Concat(value).ToArray();
                    PackageSize = (byte)value.Length;
                }
                else
                {
                    _buffer = _buffer.Take(HeaderSize).ToArray();
                    PackageSize = 0;
                }
            }
        }

        /// <summary>
        /// Gets data size
        /// </summary>
        public override byte DataSize => (byte)(_buffer.Length - HeaderSize);
    }
}
