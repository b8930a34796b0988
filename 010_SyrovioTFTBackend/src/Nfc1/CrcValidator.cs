/*
 * Recomputes a CRC over the tag bytes of every property whose allocation class matches dataType,
 * writes it to that class's CRC block and reads it back to confirm. Property bytes are flagged in
 * a 512-entry map, and only the 4-byte blocks holding them are read into a TagMemory image. The
 * flagged bytes are then fed in ascending address order into CrcNfc32, and the four result bytes
 * are written. CrcNfc32 keeps running state, so Reset must come before each calculation.
 */
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.NfcService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.Nfc1.TagStructures;
using System;
using System.Collections.Generic;



namespace Syrovio.TFTBackend.Nfc1
{
    public class CrcValidator
    {
        /// <summary>
        /// Returns false if a flagged block read yields null, a read throws, the class is neither
        /// quasi-constant nor frequently changing, or the readback differs; otherwise true. A null
        /// dictionary flags no bytes, so the written CRC is the initial value 0xFFFFFFFF.
        /// </summary>
        public static bool CalculateAndWriteCrc(Dictionary<string, EcgProperty> propertyDictonary, Allocation.Type dataType)
        {
            IExtNfcReader reader = MvvmCross.Mvx.IoCProvider.Resolve<IExtNfcReader>();

            TagMemory memory = new TagMemory();

            SortedDictionary<int, CrcCalculatorHelper> calculateCrcHelpers = new SortedDictionary<int, CrcCalculatorHelper>();

            // One flag per tag byte address; every ByteOffset plus size must stay below 512, the
            // size of the TagMemory image.
            bool[] hasProperty = new bool[512];

            if (propertyDictonary != null)
            {
                foreach (KeyValuePair<string, EcgProperty> entry in propertyDictonary)
                {
                    Allocation allocation = entry.Value.Allocation;

                    if ((allocation != null) && allocation.ClassType.Equals(dataType))
                    {
                        // A ByteCount of zero or less still covers the one byte at ByteOffset.
                        int size = (allocation.ByteCount > 0) ? allocation.ByteCount : 1;
                        
                        int adr = allocation.ByteOffset;

                        for (int i = 0; i < size; i++)
                        {
                            // Address >> 2 is the 4-byte block index; e.g. offset 9 with size 3
                            // flags bytes 9 to 11, all in block 2, so that block is read once.
                            memory.tagBlocks[(allocation.ByteOffset + i) >> 2].Read = true;
                            hasProperty[adr + i] = true;
                        }
                        
                        if (!calculateCrcHelpers.ContainsKey(adr))
                        {
                            calculateCrcHelpers.Add(adr, new CrcCalculatorHelper(adr, size));
                        }
                    }
                }
            }

            #region Read Tag as byte-array
            try
            {
                // Blocks are read in ascending order and only when flagged; a null result marks
                // the block with Error and aborts before any CRC is written.
                for (int blockIdx = 0; blockIdx < memory.tagBlocks.Length; blockIdx++)
                {
                    if (memory.tagBlocks[blockIdx].Read)
                    {
                        int addr = blockIdx * NfcUtils.BytesInBlock;

                        byte[] znd = reader.Read(addr, 4).ToArray();

                        if (znd != null)
                        {
                            Array.Copy(znd, memory.tagBlocks[blockIdx].Data, 4);
                        }
                        else
                        {
                            memory.tagBlocks[blockIdx].Error = true;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TaggedException("Exception in CrcValidator" + ex.Message, "", ex);
                return false;
            }
            #endregion

            // calculate CRC from values which was sent to ECG
            CrcNfc32 crc1Calc = new CrcNfc32();
            crc1Calc.Reset();

            // Bytes go in by address, not by property, so the CRC does not depend on the
            // dictionary's enumeration order.
            for (int i = 0; i < hasProperty.Length; i++)
            {
                if (hasProperty[i])
                {
                    crc1Calc.AddByte(memory[i]);
                }
            }
            // BitConverter gives the bytes in host order; Clone detaches the array used for the
            // write and the comparison.
            byte[] expectedCrc1 = (byte[])(crc1Calc.GetCrcBytes()).Clone();  // calculate CRC

            #region Write and Verify CRC1
            int crcAddress;
            // The CRC goes to block 1 for quasi-constant data and to block 2 for frequently
            // changing data. Other classes return false after the tag was read but before anything
            // is written.
            switch (dataType)
            {
                case Allocation.Type.QUASI_CONSTANT:
                    crcAddress = 1;
                    break;
                case Allocation.Type.FREQUENTLY_CHANGING:
                    crcAddress = 2;
                    break;
                default:
                    return false;
            }

            reader.Write(crcAddress * NfcUtils.BytesInBlock, new ByteArray(expectedCrc1));

            int address = crcAddress * NfcUtils.BytesInBlock;

            byte[] read = (byte[])(reader.Read(address, 4).ToArray()).Clone(); 

            return CompareArrayData(expectedCrc1, read);
            #endregion
        }

        /// <summary>
        /// True when Read is at least as long as Expected and begins with the same bytes; trailing
        /// bytes of Read are ignored and an empty Expected always matches. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static bool CompareArrayData(byte[] Expected, byte[] Read)
        {
            if (Expected.Length > Read.Length)
            {
                return false;
            }

            bool result = true;
            for (int count = 0; count < Expected.Length; count++)
            {
                if (Expected[count] != Read[count])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        internal class CrcCalculatorHelper
        {
            public CrcCalculatorHelper(int address, int size)
            {
                Address = address;
                Size = size;
            }

            public int Address;

            public int Size;
        }

        public class CrcNfc32
        {
            /// <summary>
            /// Sixteen entries indexed by the top four bits of crc, so each word is processed one
            /// nibble at a time.
            /// </summary>
            readonly uint[] CrcTable =
                    { 0x00000000, 0x04C11DB7, 0x09823B6E, 0x0D4326D9,
                          0x130476DC, 0x17C56B6B, 0x1A864DB2, 0x1E475005,
                          0x2608EDB8, 0x22C9F00F, 0x2F8AD6D6, 0x2B4BCB61,
                          0x350C9B64, 0x31CD86D3, 0x3C8EA00A, 0x384FBDBD };

            uint crc = 0xFFFFFFFF;

            /// <summary>
            /// Collects bytes until four form a word; it is cleared after each full word, so a
            /// trailing partial word is zero-padded.
            /// </summary>
            readonly byte[] buffer = new byte[4];

            public void Reset()
            {
                this.crc = 0xFFFFFFFF;
                bufferIdx = 0;
            }

            public uint GetCrc()
            {
                // A pending partial word is padded with zeros and folded in; e.g. after 5 added
                // bytes, the fifth byte plus three zeros form the second word.
                if (bufferIdx != 0)
                {
                    AddWord(BitConverter.ToUInt32(buffer, 0));
                }
                return this.crc;
            }

            public byte[] GetCrcBytes()
            {
                return BitConverter.GetBytes(GetCrc());
            }

            public uint AddWord(uint data)
            {
                // The word is XORed in whole, then eight shift-by-4 steps each replace the top
                // nibble by its table entry, consuming all 32 bits from the most significant end;
                // no final XOR is applied.
                this.crc = this.crc ^ data;

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                this.crc = (this.crc << 4) ^ CrcTable[(this.crc >> 28) & 0xF];

                return this.crc;
            }


            int bufferIdx;

            public void AddByte(byte data)
            {
                // BitConverter.ToUInt32 uses host byte order, so on a little-endian host the first
                // byte added is the least significant of the word.
                buffer[bufferIdx] = data;
                bufferIdx++;

                if (bufferIdx >= 4)
                {
                    AddWord(BitConverter.ToUInt32(buffer, 0));
                    bufferIdx = 0;
                    Array.Clear(buffer, 0, 4);
                }
            }
        }

    }
}
