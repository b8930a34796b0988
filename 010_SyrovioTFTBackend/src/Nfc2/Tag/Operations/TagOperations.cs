/*
 * Reads a whole NFC2 tag into an Nfc2Tag, erases a tag, and looks up the stored configuration for
 * a device. ReadTag reads the identification registers, table of content, status register, control
 * register and memory banks in that order, reporting progress from 10 to 100 and checking for
 * cancellation between steps. When a step fails, its exception message names the stage, and the
 * catch replaces that structure and every later one with fresh instances. Memory banks are located
 * through the table of content, so they are only read when its CRC is correct.
 */
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.log4net;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.Exceptions;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc2.Tag.Operations
{
    public class TagOperations
    {
        INfcReader _reader;
        LowLevelOperations _lowLevelOperations;
        EventHandler<int> _progressEvent;
        const int ReadMemoryBanksProgressValue = 50;

        public TagOperations(INfcReader reader, EventHandler<int> progressEvent)
        {
            _reader = reader;
            _lowLevelOperations = new LowLevelOperations(reader);
            _progressEvent = progressEvent;
        }

        public bool ReadTag(Nfc2Tag tag, CancellationToken cancellationToken)
        {
            // Cleared so the check after the memory banks can tell whether any read filled it in;
            // otherwise it is read separately.
            tag.SerialNumber = null;
            bool success = true;
            log.Info("Reading the tag ...");
            try
            {
                tag.NfcTagSerial = _reader.NfcTagSerial;
                // Cancellation throws OperationCanceledException, which is not caught here and
                // leaves the tag partly filled.
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 10);
                success = _lowLevelOperations.ReadDeviceIdentificationRegisters(tag);
                if (!success)
                {
                    throw new NfcReaderException("DeviceIdentificationRegisters");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 20);
                success = _lowLevelOperations.ReadTableOfContent(tag);
                if (!success)
                {
                    throw new NfcReaderException("TableOfContent");
                }
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 30);
                success = _lowLevelOperations.ReadStatusRegister(tag);
                if (!success)
                {
                    throw new NfcReaderException("StatusRegister");
                }
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 40);
                success = _lowLevelOperations.ReadControlRegister(tag);
                if (!success)
                {
                    throw new NfcReaderException("ControlRegister");
                }
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, ReadMemoryBanksProgressValue);
                success = ReadAllMemoryBanks(tag, cancellationToken);
                if (!success)
                {
                    throw new NfcReaderException("MemoryBanks");
                }
                if (tag.SerialNumber == null)
                    _lowLevelOperations.ReadSerialNumber(tag);
                _progressEvent(this, 100);
                log.Info("Reading the tag success");
            }
            catch (NfcReaderException e)
            {
                log.Error(e);
                // The goto case chain resets the failed stage and all stages after it. E.g. a
                // ControlRegister failure keeps the identification, table of content and status
                // data but replaces the control register and memory banks. An NfcReaderException
                // with any other message matches no case, leaves the tag as it is, and success
                // keeps its last value.
                switch (e.Message)
                {
                    case "DeviceIdentificationRegisters":
                        tag.DeviceIdentificationRegisters = new DeviceIdentificationRegisters();
                        goto case "TableOfContent";
                    case "TableOfContent":
                        tag.TableOfContent = new TableOfContent();
                        goto case "StatusRegister";
                    case "StatusRegister":
                        tag.StatusRegister = new StatusRegister();
                        goto case "ControlRegister";
                    case "ControlRegister":
                        tag.ControlRegister = new ControlRegister(); // Memory Banks can be read from the table of content even if the CRC from the control registers is wrong
                        goto case "MemoryBanks";
                    case "MemoryBanks":
                        List<MemoryBank> memoryBanks;
                        // Placeholders keep the bank list the same length as the table of content
                        // when its CRC holds; otherwise the list is empty.
                        if (tag.TableOfContent.CrcIsCorrect)
                        {
                            memoryBanks = new List<MemoryBank>(tag.TableOfContent.ContentTable.Count);
                            foreach (var tocEntry in tag.TableOfContent.ContentTable)
                            {
                                memoryBanks.Add(new MemoryBank());
                            }
                        }
                        else
                        {
                            memoryBanks = new List<MemoryBank>(0);
                        }
                        tag.MemoryBanks = memoryBanks;
                        break;
                }
                log.Info("Reading the tag error");
            }
            log.Info("Reading the tag done");
            return success;
        }

        /// <summary>
        /// Blocks on the asynchronous device lookup via Result; returns null when no device matches
        /// the selector.
        /// </summary>
        public IConfiguration SelectConfiguration(EcgSelector selector)
        {
            var persistenceService = MvvmCross.Mvx.IoCProvider.Resolve<IPersistenceService>();
            var configurationService = MvvmCross.Mvx.IoCProvider.Resolve<IConfigurationService>();
            var ecgDevice = persistenceService.SelectDevice(selector).Result;
            if (ecgDevice != null)
            {
                EcgTuple ecgTuple = persistenceService.GetDeviceConfiguration(ecgDevice);
                return configurationService.SelectConfigurationForSerialNumber(ecgTuple);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrites every page of the tag with 0xFF, TagSize / TagPageSize pages in all. A failed
        /// page write is logged and the loop goes on, so one failure does not stop the rest and
        /// nothing is reported to the caller.
        /// </summary>
        public void EraseTag(Nfc2Tag tag)
        {
            log.Info("Erasing the tag ...");
            int pagesCount = MemoryConstants.TagSize/MemoryConstants.TagPageSize;
            var writeBlock = new ByteArray(0xFF, MemoryConstants.TagPageSize);

            for (int i = 0; i < pagesCount; i++)
            {
                try
                {
                    _reader.Write(i * MemoryConstants.TagPageSize, writeBlock);
                }
                catch(Exception ex)
                {
                    log.Error(ex);
                }
            }
            log.Info("Erasing the tag done");
        }

        /// <summary>
        /// Returns false only when an empty bank is found, which ReadTag then turns into the
        /// MemoryBanks reset. An invalid table of content yields an empty list and still returns
        /// true.
        /// </summary>
        bool ReadAllMemoryBanks(Nfc2Tag tag, CancellationToken cancellationToken)
        {
            bool isTagEmpty = false;
            List<MemoryBank> memoryBanks;
            if (tag.TableOfContent.CrcIsCorrect)
            {
                memoryBanks = new List<MemoryBank>(tag.TableOfContent.ContentTable.Count);
                log.Info($"Reading all {tag.TableOfContent.ContentTable.Count} memory banks");
                // Splits the remaining 50 progress points per entry, rounded up: 5 entries give
                // steps of 10, reporting 60 through 100. An empty table throws
                // DivideByZeroException from the decimal division.
                int progressStep = (int)Math.Ceiling(new decimal(ReadMemoryBanksProgressValue) / tag.TableOfContent.ContentTable.Count);
                int progress = ReadMemoryBanksProgressValue;

                foreach (TableOfContent.TocEntry tocEntry in tag.TableOfContent.ContentTable)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    log.Info($"Reading {tocEntry}");

                    if (!isTagEmpty)
                    {
                        var memoryBank = _lowLevelOperations.ReadMemoryBank(tocEntry);
                        // A bank is taken as a sign of an empty tag when its data is empty, its
                        // attribute's low nibble is not 0x02 and it lies below the protected
                        // memory area. That bank is still added, and every later entry gets a
                        // placeholder instead of being read.
                        if (memoryBank.IsDataEmpty() &&
                            ((tocEntry.MbAttribut & 0x0F) != 0x02) &&
                            (tocEntry.MbBaseAddress < tag.DeviceIdentificationRegisters.ProtectedMemoryAreaStartAddress))
                        {
                            isTagEmpty = true;  // assume tag is empty
                        }
                        else
                        {
                            _progressEvent(this, progress += progressStep);
                        }
                        memoryBanks.Add(memoryBank);
                    }
                    else
                    {
                        memoryBanks.Add(new MemoryBank());
                    }
                }
            }
            else
            {
                log.Error("Error reading all memory banks, table of content is CRC invalid!");
                memoryBanks = new List<MemoryBank>(0);
            }
            tag.MemoryBanks = memoryBanks;
            return !isTagEmpty;

        }

        static readonly ILog log = LogManager.GetLogger();
    }
}
