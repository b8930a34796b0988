/*
 * Performs the byte-level reads and writes on an NFC tag through the injected INfcReader, filling
 * an Nfc1Tag's identification registers, serial number and content property values, and writing
 * single properties plus a closing block. Each EcgProperty's Allocation drives decoding: a
 * BitCount of zero means a whole-byte field at ByteOffset spanning ByteCount bytes, otherwise it
 * is a bit field inside the single byte at ByteOffset. Read methods log failures and return false,
 * while write methods let reader exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.log4net;
using Syrovio.TFTBackend.Nfc1.TagStructures;
using Syrovio.TFTBackend.NfcService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc1.Tag.Operations
{
    public class LowLevelOperationsNfc1
    {
        #region Private member

        private readonly INfcReader _reader;
        private static readonly ILog log = LogManager.GetLogger();

        #endregion

        public LowLevelOperationsNfc1(INfcReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Reads 24 bytes from address 0x100; after a short read or an exception the tag gets an
        /// empty register object and the method returns false, so the property is assigned on every
        /// path.
        /// </summary>
        public bool ReadDeviceIdentificationRegisters(Nfc1Tag tag)
        {
            try
            {
                log.Info("Read device identification registers");

                var readIdentifiers = _reader.Read(0x100, 24);
                if (readIdentifiers.Count == 24)
                {
                    tag.DeviceIdentificationRegistersNfc1 = new DeviceIdentificationRegistersNfc1(readIdentifiers);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Exception($"LowLevelOperation {e.Message}", e);
            }

            tag.DeviceIdentificationRegistersNfc1 = new DeviceIdentificationRegistersNfc1();
            return false;
        }

        /// <summary>
        /// Adds one decoded value to tag.ContentPropertiesValues under PropertyName; a property
        /// with no Allocation is skipped but still counts as success. Dictionary.Add throws on a
        /// duplicate name, and that exception ends in a false result.
        /// </summary>
        public bool ReadContentPropertyValue(Nfc1Tag tag, EcgProperty property)
        {
            try
            {
                log.Info("Read content property values");

                if (property.Allocation != null)
                {
                    long value;
                    List<byte> properties;

                    if (property.Allocation.BitCount == 0)
                    {
                        properties = _reader.Read(property.Allocation.ByteOffset, property.Allocation.ByteCount).ToList();

                        if (property.Value.ProgrammingValue.IsArray)
                        {
                            // Array values go through ProgrammingValue's explicit UInt64
                            // conversion and then Convert.ToInt64, which throws OverflowException
                            // above long.MaxValue and so makes the method return false.
                            value = Convert.ToInt64((UInt64)ReadArrayValue(0, property.Allocation.ByteCount, properties));
                        }
                        else
                        {
                            value = ReadNumberValue(0, property.Allocation.ByteCount, property.Allocation.NetworkByteOrder, properties);
                        }
                    }
                    else
                    {
                        properties = _reader.Read(property.Allocation.ByteOffset, 1).ToList();
                        // A bit field reads only its one byte; an empty read is decoded as 0.
                        value = properties.Count > 0  ? ReadBitValue(0, property.Allocation.BitOffset, property.Allocation.BitCount, properties) : 0;
                    }

                    tag.ContentPropertiesValues.Add(property.PropertyName, value);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Exception($"LowLevelOperation {e.Message}", e);
            }

            return false;
        }

        private ProgrammingValue ReadArrayValue(int offset, int size, List<byte> propertiesData)
        {
            if ((offset + size) > propertiesData.Count)
            {
                Logger.Error("ProgrammingService.ReadArrayValue offset out of range,");
                return new ProgrammingValue(new byte[] {});
            }

            return new ProgrammingValue(propertiesData.GetRange(offset, size).ToArray());
        }

        /// <summary>
        /// Assembles size bytes into a long, returning 0 with a logged error if the range exceeds
        /// the data. Example with bytes {0x12, 0x34}: Lsb gives the last byte the highest shift, so
        /// 0x3412, while any other order gives 0x1234.
        /// </summary>
        private long ReadNumberValue(int offset, int size, Allocation.ByteOrder byteOrder, List<byte> propertiesData)
        {
            if ((offset + size) > propertiesData.Count)
            {
                Logger.Error("ProgrammingService.ReadNumberValue offset out of range,");
                return 0;
            }

            Int64 result = 0;

            var shift = (size - 1) * 8;
            if (byteOrder == Allocation.ByteOrder.Lsb)
            {
                for (var i = size - 1; i >= 0; i--)
                {
                    result += (long)propertiesData[offset + i] << shift;
                    shift -= 8; // next next shift
                }
            }
            else
            {
                for (var i = 0; i < size; i++)
                {
                    result += (long)propertiesData[offset + i] << shift;
                    shift -= 8; // next next shift
                }
            }

            return result;
        }

        /// <summary>
        /// Folds the 8 bytes at 0x108 into a UInt64 with the first byte most significant and stores
        /// its decimal string; a short read or any exception returns false and leaves SerialNumber
        /// unchanged.
        /// </summary>
        public bool ReadSerialNumber(Nfc1Tag tag)
        {
            UInt64 serialNumber = 0;


            try
            {
                var readIdentifiers = _reader.Read(0x108, 8);

                if (readIdentifiers.Count == 8)
                {
                    for (var i = 0; i < readIdentifiers.Count; i++)
                    {
                        serialNumber <<= 8;
                        serialNumber += readIdentifiers[i];
                    }
                }
                else
                {
                    return false;
                }

                tag.SerialNumber = serialNumber.ToString();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Example: byte 0xB4 with bitOffset 2 and bitCount 3 gives (0xB4 &gt;&gt; 2) &amp; 0x7 =
        /// 0x2D &amp; 0x7 = 5.
        /// </summary>
        private long ReadBitValue(int byteOffset, int bitOffset, int bitCount, List<byte> propertiesData)
        {
            var mask = (1 << bitCount) - 1;

            return (propertiesData[byteOffset] >> bitOffset) & mask;
        }

        /// <summary>
        /// Encodes the value as the little-endian bytes of its UInt64 conversion. Whole-byte fields
        /// take the lowest ByteCount bytes, padded with zeros beyond 8; bit fields re-read the
        /// current byte and replace only the masked bits, so other fields sharing that byte keep
        /// their values.
        /// </summary>
        public void WriteProperty(EcgProperty property)
        {
            if(property.Allocation == null)
                throw new ArgumentNullException(nameof(property));

            //add the chunk to the list
            var writeMem = new ByteArray();

            var value = BitConverter.GetBytes((UInt64)property.Value.ProgrammingValue);

            // when no bits are used write only the value
            if (property.Allocation.BitCount == 0)
            {
                for (var i = 0; i < property.Allocation.ByteCount; i++)
                {
                    if(i < value.Length)
                    {
                        writeMem.Add(value[i]);
                    }
                    else
                    {
                        writeMem.Add(0x00);
                    }
                }
            }
            else
            {
                var existingByte = _reader.Read(property.Allocation.ByteOffset, 1).ToArray();
                var mask = MaskFromPositionSize(property.Allocation.BitOffset, property.Allocation.BitCount);
                writeMem.Add(CalculateBitValue(existingByte[0], mask, (byte)((value[0] << property.Allocation.BitOffset) & mask)));
            }

            // On a little-endian host the bytes are LSB first, so any allocation not marked Lsb is
            // reversed to put the most significant byte first.
            if (BitConverter.IsLittleEndian && property.Allocation.NetworkByteOrder != Allocation.ByteOrder.Lsb)
            {
                writeMem.Reverse();
            }

            _reader.Write(property.Allocation.ByteOffset, writeMem);
        }

        /// <summary>
        /// Example: pos 3, size 2 gives ((1 &lt;&lt; 2) - 1) &lt;&lt; 3 = 0x18; the &amp; 0xff
        /// keeps only bits that fit in one byte.
        /// </summary>
        private int MaskFromPositionSize(int pos, int size)
        {
            var mask = (1 << size) - 1;
            mask <<= pos;

            return mask & 0xff;
        }

        /// <summary>
        /// Clears the masked bits of data and ORs in value, which the caller has already shifted
        /// into place and masked.
        /// </summary>
        private byte CalculateBitValue(byte data, int bitMask, byte value)
        {
            var ret = data;

            ret &= (byte)~bitMask;
            ret |= value;

            return ret;
        }

        /// <summary>
        /// Writes the fixed four-byte block at address 0; WriteTag calls this last, after every
        /// property and the CRC step.
        /// </summary>
        public void WriteFinalBlock()
        {
            var writeMem = new ByteArray { 0x00, 0x00, 0x00, 0x53 }; //the final _block [0x0000 0053]

            _reader.Write(0x00, writeMem);
        }


    }
}
