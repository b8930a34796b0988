/*
 * Runs whole-tag read and write sequences on an NFC3 tag through LowLevelOperationsNfc3, reporting
 * percent progress to the handler after each stage. Reading goes serial number, access codes,
 * content, then block lock; writing goes block lock, access codes, then every data block. The
 * handler is invoked without a null check, so it must be set.
 */
using System;
using System.Linq;
using System.Threading;
using Syrovio.TFTBackend.NfcService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.Nfc3.Tag.Services.Contracts;
using Syrovio.TFTBackend.Nfc3;
using Syrovio.TFTBackend.NfcService.Exceptions;
using Syrovio.TFTBackend.Nfc3.TagStructures;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc3.Tag.Operations
{
    public class TagOperationsNfc3
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger();

        private EventHandler<int> _progressEvent;
        private INfcReader _reader;
        private LowLevelOperationsNfc3 _lowLevelOperationsNfc3;

        public TagOperationsNfc3(INfcReader reader, IPasswordGeneratingServiceNfc3 passwordService, EventHandler<int> progressEvent)
        {        
            _reader = reader;
            _lowLevelOperationsNfc3 = new LowLevelOperationsNfc3(reader, passwordService);
            _progressEvent = progressEvent;
        }

        /// <summary>
        /// Cancellation is checked between stages. Neither its exception nor any exception other
        /// than NfcReaderException is caught here. A caught NfcReaderException resets tag state by
        /// its message, with fall-through: "SerialNumber" clears serial, content and block lock;
        /// "Read" clears content and block lock; "ReadBlockLock" clears only the block lock; any
        /// other message clears nothing. The return value is the outcome of the last stage reached.
        /// </summary>
        public bool ReadTag(Nfc3Tag tag, CancellationToken cancellationToken)
        {
            bool read = true;

            log.Info("Reading the nfc3 tag ...");
            try
            {
                log.Info("Reading the tag done");

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, 10);

                _lowLevelOperationsNfc3.ReadSerialNumber(tag);
                tag.NfcTagSerial = _reader.NfcTagSerial;
                if (tag.TagSerialNumber == null)
                {
                    read = false;
                    throw new NfcReaderException("SerialNumber");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, 20);

                read = _lowLevelOperationsNfc3.PresentAccessCodes(tag);
                if (!read)
                {
                    throw new NfcReaderException("PresentAccessCodes");
                }

                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, 40);

                read = _lowLevelOperationsNfc3.Read(tag);
                if (!read)
                {
                    throw new NfcReaderException("Read");
                }
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, 80);

                read = _lowLevelOperationsNfc3.ReadBlockLock(tag);
                if (!read)
                {
                    throw new NfcReaderException("ReadBlockLock");
                }
                _progressEvent.Invoke(this, 100);
                log.Info("Reading the tag success");
            }
            catch (NfcReaderException e)
            {
                log.Error(e);
                switch (e.Message)
                {
                    case "SerialNumber":
                        tag.TagSerialNumber = new ByteArray();
                        goto case "Read";
                    case "Read":
                        tag.TagContent = new TagContent();
                        goto case "ReadBlockLock";
                    case "ReadBlockLock":
                        tag.BlockLock = new ByteArray();
                        break;
                }
                log.Info("Reading the tag error");
            }
            log.Info("Reading the tag done");
            return read;
        }

        /// <summary>
        /// Read from SREC file format.
        /// </summary>
        public void ReadFromSrec(Nfc3Tag tag, ByteArray srec)
        {
            // Serial number and block lock still come from the reader, and only the content comes
            // from the image. An image of the wrong length leaves the content unchanged, and the
            // block-lock result is not checked.
            _lowLevelOperationsNfc3.ReadSerialNumber(tag);
            _lowLevelOperationsNfc3.ReadFromSrec(tag, srec);
            _lowLevelOperationsNfc3.ReadBlockLock(tag);
        }

        public void WriteTag(Nfc3Tag tag)
        {
            log.Info("Writing the nfc3 tag ...");
            try
            {
                _progressEvent.Invoke(this, 10);
                // Loads the lock bits that WriteRestriction needs. Its result is not checked, so a
                // failed read leaves the earlier BlockLock in place.
                _lowLevelOperationsNfc3.ReadBlockLock(tag);

                _progressEvent.Invoke(this, 15);
                if (!_lowLevelOperationsNfc3.PresentAccessCodes(tag))
                {
                    throw new NfcReaderException("PresentAccessCodes");
                }

                _progressEvent.Invoke(this, 20);
               
                WriteDataBlock(tag);
                _progressEvent.Invoke(this, 100);
                log.Info("WriteTag done");
            }
            catch (Exception e)
            {
                log.Error(e);
                log.Info("Writing the tag error");
                throw;
            }
        }

        /// <summary>
        /// Writes the full image from RestoreDataAll block by block, and Write skips restricted
        /// blocks. Progress starts at 20 and rises by 70 divided by the block count, rounded, e.g.
        /// 35 blocks give steps of 2 ending at 90. Errors are logged and rethrown.
        /// </summary>
        public void WriteDataBlock(Nfc3Tag tag)
        {
            try
            {
                // Write rejects null, so an empty array is passed, and Write replaces it with each
                // block's slice.
                ByteArray _dataBlock = new ByteArray();
                ByteArray _restoredDataAll = tag.TagContent.RestoreDataAll();

                int percentage = 20;
                int percentage_step = (int)Math.Round((decimal)70 / (MemoryConstantsNfc3.TagSize / MemoryConstantsNfc3.TagBlockSize));

                for (int i = 0; i < MemoryConstantsNfc3.TagSize / MemoryConstantsNfc3.TagBlockSize; i++)
                {
                    _lowLevelOperationsNfc3.Write(tag, _dataBlock, _restoredDataAll, i);

                    _progressEvent.Invoke(this, percentage += percentage_step);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                log.Info("Writing the data block error");
                throw;
            }
        }

        /// <summary>
        /// The remaining methods pass straight through to LowLevelOperationsNfc3. The Update
        /// methods change only memory, and the Set methods write to the tag.
        /// </summary>
        public int SetAccessCodes(Nfc3Tag tag, int AccessCodeMode)
        {
            return _lowLevelOperationsNfc3.SetAccessCodes(tag, AccessCodeMode);
        }

        public void UpdateAccessCode(Nfc3Tag tag, uint AccessCode, int AccessCodeMode)
        {
            _lowLevelOperationsNfc3.UpdateAccessCode(tag, AccessCode, AccessCodeMode);
        }

        public void ReadBlockLock(Nfc3Tag tag)
        {
            _lowLevelOperationsNfc3.ReadBlockLock(tag);
        }

        public void SetBlockLock(Nfc3Tag tag)
        {
            _lowLevelOperationsNfc3.SetBlockLock(tag);
        }

        public void UpdateBlockLock(Nfc3Tag tag, UInt32 BlockLock)
        {
            _lowLevelOperationsNfc3.UpdateBlockLock(tag, BlockLock);
        }

    }
}
