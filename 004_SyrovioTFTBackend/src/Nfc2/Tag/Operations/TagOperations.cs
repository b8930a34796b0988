/*
 * Reads a tag into an Nfc2Tag in a fixed order: serial number, device identification registers,
 * table of contents, status register, control register, and then the memory banks that the table
 * lists. Progress percentages go to the supplied handler as each step finishes. A failed step
 * throws NfcReaderException, and its message names the step. The catch resets that structure and
 * every later one to empty instances. Bank reading relies on the table of contents and
 * identification registers read before it. EraseTag fills the whole tag with 0xFF, one page at a
 * time.
 */
namespace Syrovio.TFTBackend.Nfc2.Tag.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Syrovio.TFTBackend.log4net;
    using Syrovio.TFTBackend.Nfc2.TagStructures;
    using Syrovio.TFTBackend.NfcService.Contracts;
    using Syrovio.TFTBackend.NfcService.Exceptions;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    /// <summary>
    /// Class encapsulates common functionality for the given NFC tag type.
    /// </summary>
    public class TagOperations
    {
        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger();

        /// <summary>
        /// Lowerlevel object used for TAG reading
        /// </summary>
        private INfcReader _reader;

        /// <summary>
        /// Lowlevel NFC operations
        /// </summary>
        private LowLevelOperations _lowLevelOperations;

        /// <summary>
        /// Invoked directly with no null check at every ReadTag step, so a handler must be supplied
        /// before reading.
        /// </summary>
        private EventHandler<int> _progressEvent;

        /// <summary>
        /// Percentage reached before bank reading starts; ReadAllMemoryBanks spreads the remaining
        /// points across the banks.
        /// </summary>
        private const int ReadMemoryBanksProgressValue = 50;

        /// <summary>
        /// Initializes a new instance of the <see cref="TagOperations"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="progressEvent">The progress event handler.</param>
        public TagOperations(INfcReader reader, EventHandler<int> progressEvent)
        {
            _reader = reader;
            // Built on the same reader, so register and bank reads share the reader's connection
            // and tag.
            _lowLevelOperations = new LowLevelOperations(reader);
            _progressEvent = progressEvent;
        }

        /// <summary>
        /// Detect the tag and read the content into "Tag" object
        /// </summary>
        /// <param name="tag">instance to hold the NFC tag content</param>
        /// <param name="cancellationToken">Token to check was the command cancelled.</param>
        public bool ReadTag(Nfc2Tag tag, CancellationToken cancellationToken)
        {
            bool success = true;
            log.Info("Reading the tag ...");

            try
            {
                // Read serial number
                tag.NfcTagSerial = _reader.NfcTagSerial;

                // The OperationCanceledException thrown here is not caught below, so cancellation
                // leaves ReadTag as an exception rather than as a false return.
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 10);

                // Read device identification registers
                success = _lowLevelOperations.ReadDeviceIdentificationRegisters(tag);
                if (!success)
                {
                    // This message is the key the catch switches on, so it must match a case label
                    // exactly or nothing gets reset.
                    throw new NfcReaderException("DeviceIdentificationRegisters");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 20);

                // Read table of contents content
                success = _lowLevelOperations.ReadTableOfContent(tag);
                if (!success)
                {
                    throw new NfcReaderException("TableOfContent");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 30);

                // Read status register
                success = _lowLevelOperations.ReadStatusRegister(tag);
                if (!success)
                {
                    throw new NfcReaderException("StatusRegister");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, 40);

                // Read control register
                success = _lowLevelOperations.ReadControlRegister(tag);
                if (!success)
                {
                    throw new NfcReaderException("ControlRegister");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent(this, ReadMemoryBanksProgressValue);

                // Read memory banks content
                success = ReadAllMemoryBanks(tag, cancellationToken);
                if (!success)
                {
                    throw new NfcReaderException("MemoryBanks");
                }

                _progressEvent(this, 100);
                log.Info("Reading the tag success");
            }
            catch (NfcReaderException ex)
            {
                log.Error(ex);
                // Each case jumps to the next, so a failure resets the failing structure and every
                // later one. For example, a StatusRegister failure resets the status register, the
                // control register and the banks, but keeps the identification registers and table
                // already read.
                switch (ex.Message)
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
                        tag.ControlRegister = new ControlRegister();
                        goto case "MemoryBanks";
                    case "MemoryBanks":
                        // With a table that passes its CRC, there is one empty MemoryBank per
                        // entry, so the bank list keeps the table's length and order. Otherwise
                        // the list is empty.
                        if (tag.TableOfContent.CrcIsCorrect)
                        {
                            var memoryBankList = new List<MemoryBank>(tag.TableOfContent.ContentTable.Count);
                            foreach (var tocEntry in tag.TableOfContent.ContentTable)
                            {
                                memoryBankList.Add(new MemoryBank());
                            }

                            tag.MemoryBanks = memoryBankList;
                        }
                        else
                        {
                            tag.MemoryBanks = new List<MemoryBank>(0);
                        }

                        break;
                }

                log.Info("Reading the tag error");
            }

            log.Info("Reading the tag done");

            // False only when a step failed and was reset above.
            return success;
        }

        /// <summary>
        /// Erases the tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void EraseTag(Nfc2Tag tag)
        {
            log.Info("Erasing the tag ...");

            // Page count is tag size divided by page size, and every page gets the same all-0xFF
            // buffer.
            var n = MemoryConstants.TagSize / MemoryConstants.TagPageSize;
            var arWrite = new ByteArray(0xFF, MemoryConstants.TagPageSize);

            for (var i = 0; i < n; ++i)
            {
                // A failing page is only logged and the loop goes on, so later pages are still
                // erased and the caller receives no failure.
                try
                {
                    _reader.Write(i * MemoryConstants.TagPageSize, arWrite);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }

            log.Info("Erasing the tag done");
        }
    
        /// <summary>
        /// Reads all memory banks.
        /// </summary>
        /// <param name="tag">Nfc2Tag object</param>
        /// <param name="cancellationToken">Token to check was the command cancelled.</param>
        private bool ReadAllMemoryBanks(Nfc2Tag tag, CancellationToken cancellationToken)
        {
            // Once set, no further banks are read: each remaining entry gets an empty placeholder,
            // and the method returns false.
            bool protectedBanksDetected = false;
            List<MemoryBank> memoryBanks;

            if (tag.TableOfContent.CrcIsCorrect)
            {
                memoryBanks = new List<MemoryBank>(tag.TableOfContent.ContentTable.Count);
                log.Info(string.Format("Reading all {0} memory banks", tag.TableOfContent.ContentTable.Count));
                // Step is the ceiling of 50 divided by the entry count. With 5 banks it is 10, so
                // reported values run 60, 70, 80, 90, 100.
                var progressUpdateStep =
                    (int)Math.Ceiling((decimal)ReadMemoryBanksProgressValue / tag.TableOfContent.ContentTable.Count);
                var progressValue = ReadMemoryBanksProgressValue;

                foreach (var memoryBankInfo in tag.TableOfContent.ContentTable)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    log.Info(string.Format("Reading {0}", memoryBankInfo));

                    if (!protectedBanksDetected)
                    {
                        var contentOfMemoryBank = _lowLevelOperations.ReadMemoryBank(memoryBankInfo);

                        // A bank counts as protected when its read came back empty, its
                        // attribute's low nibble is not 0x02, and its base address lies below the
                        // protected area start. An empty read of an entry with attribute 0x12
                        // therefore never triggers this.
                        protectedBanksDetected =
                            contentOfMemoryBank.IsDataEmpty()
                                      && (memoryBankInfo.MbAttribut & 0x0F) != 0x02
                                      && memoryBankInfo.MbBaseAddress < tag.DeviceIdentificationRegisters.ProtectedMemoryAreaStartAddress;

                        // The bank that triggered detection gets no progress step, but it is still
                        // added, empty, to keep the index alignment.
                        if (!protectedBanksDetected)
                        {
                            _progressEvent(this, progressValue += progressUpdateStep);
                        }

                        memoryBanks.Add(contentOfMemoryBank);
                    }
                    else
                    {
                        // Placeholder keeps each bank at the same index as its table entry.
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

            // ReadTag turns a false result into the MemoryBanks failure, which replaces this list
            // with empty placeholders.
            return !protectedBanksDetected;
        }
    }
}
