/*
 * Each read goes through Read, which returns null unless the reader delivers exactly the requested
 * number of bytes. The caller then builds an empty structure in place of the data and returns that
 * structure's CrcIsCorrect. The table of content's size, and the status and control register
 * addresses, come from the identification registers, so ReadDeviceIdentificationRegisters must run
 * first. Memory banks need the table of content to have been read and tag.MemoryBanks to be
 * allocated. Writes pass the area straight to the reader and do not catch its errors.
 */
using System;
using System.Linq;
using Syrovio.TFTBackend.log4net;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc2.Tag.Operations
{
    /// <summary>
    /// Reads and writes the areas of an NFC2 tag (see MemoryConstants). A read returns whether the area came with a
    /// correct CRC; an area that could not be read is left empty.
    /// </summary>
    public class LowLevelOperations
    {
        private readonly INfcReader _reader;

        public LowLevelOperations(INfcReader reader)
        {
            _reader = reader;
        }

        public bool ReadDeviceIdentificationRegisters(Nfc2Tag tag)
        {
            log.Info("Read device identification registers");
            var data = Read(MemoryConstants.DeviceIdentificationRegistersAddress, MemoryConstants.DeviceIdentificationRegistersSize);
            tag.DeviceIdentificationRegisters = data == null ? new DeviceIdentificationRegisters() : new DeviceIdentificationRegisters(data);
            return tag.DeviceIdentificationRegisters.CrcIsCorrect;
        }

        public bool ReadTableOfContent(Nfc2Tag tag)
        {
            log.Info("Read table of content");
            // Example: 4 banks give 4 × 6 + 2 = 26 bytes, the entries plus the closing CRC.
            int size = tag.DeviceIdentificationRegisters.MemoryBankCount * MemoryConstants.TocEntrySize + MemoryConstants.CrcSize;
            var data = Read(MemoryConstants.TableOfContentAddress, size);
            tag.TableOfContent = data == null ? new TableOfContent() : new TableOfContent(data);
            return tag.TableOfContent.CrcIsCorrect;
        }

        public bool ReadStatusRegister(Nfc2Tag tag)
        {
            // The address comes from the identification registers, so these must already have been
            // read.
            var data = Read(tag.DeviceIdentificationRegisters.StatusRegisterStartAddress, MemoryConstants.StatusRegisterSize);
            tag.StatusRegister = data == null ? new StatusRegister() : new StatusRegister(data);
            return tag.StatusRegister.CrcIsCorrect;
        }

        public bool ReadControlRegister(Nfc2Tag tag)
        {
            var data = Read(tag.DeviceIdentificationRegisters.ControlRegisterStartAddress, MemoryConstants.ControlRegisterSize);
            tag.ControlRegister = data == null ? new ControlRegister() : new ControlRegister(data);
            return tag.ControlRegister.CrcIsCorrect;
        }

        public MemoryBank ReadMemoryBank(TableOfContent.TocEntry tocEntry)
        {
            // MbLength counts only the bank's data, so the CRC's two bytes are added to the read.
            var data = Read(tocEntry.MbBaseAddress, tocEntry.MbLength + MemoryConstants.CrcSize);
            var memoryBank = data == null ? new MemoryBank() : new MemoryBank(data);
            // MpcId is copied from the entry even when the read failed.
            memoryBank.MpcId = tocEntry.MpcId;
            return memoryBank;
        }

        public void ReadMemoryBank(Nfc2Tag tag, int memoryBankIndex)
        {
            // MemoryBanks must be non-null and hold an element at this index, otherwise the
            // assignment throws. The same index selects the table-of-content entry.
            tag.MemoryBanks[memoryBankIndex] = ReadMemoryBank(tag.TableOfContent.ContentTable[memoryBankIndex]);
        }

        /// <summary>
        /// The serial number is the number the reader gives for the tag, read as one unsigned number.
        /// </summary>
        public bool ReadSerialNumber(Nfc2Tag tag)
        {
            try
            {
                var serial = _reader.GetSerialNumber();
                // A null or empty answer leaves SerialNumber unchanged.
                if (serial == null || serial.Count == 0)
                    return false;
                // Takes at most the first eight bytes, most significant first. For example, bytes
                // 01 02 give (1 << 8) | 2 = 258.
                tag.SerialNumber = serial.Take(8).Aggregate(0UL, (value, b) => (value << 8) | b).ToString();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }
        }

        public void WriteControlRegister(Nfc2Tag tag)
        {
            // Unlike the reads, writes don't catch reader exceptions, so they reach the caller.
            _reader.Write(tag.DeviceIdentificationRegisters.ControlRegisterStartAddress, tag.ControlRegister.GetMemoryArea());
        }

        public void WriteMemoryBank(Nfc2Tag tag, int memoryBankIndex)
        {
            _reader.Write(tag.TableOfContent.ContentTable[memoryBankIndex].MbBaseAddress, tag.MemoryBanks[memoryBankIndex].GetMemoryArea());
        }

        /// <summary>
        /// Writes the bank's data followed by the given CRC instead of the one that belongs to it.
        /// </summary>
        public void WriteMemoryBankWithCrc(Nfc2Tag tag, int memoryBankIndex, ushort crc)
        {
            var data = new ByteArray(tag.MemoryBanks[memoryBankIndex].Data);
            data.AddUshort(crc);
            // Written to the same base address that WriteMemoryBank uses.
            _reader.Write(tag.TableOfContent.ContentTable[memoryBankIndex].MbBaseAddress, data);
        }

        private ByteArray Read(int address, int length)
        {
            try
            {
                var data = _reader.Read(address, length);
                // A short or over-long answer counts as a failure, so callers never parse a
                // partial area.
                if (data != null && data.Count == length)
                    return data;
                // Logs the requested length, the address in hex and the count received, which is 0
                // for null.
                log.Error($"Reading {length} bytes at 0x{address:X4} gave {data?.Count ?? 0}");
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return null;
        }

        static readonly ILog log = LogManager.GetLogger();
    }
}
