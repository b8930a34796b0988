/*
 * Tracks one firmware image during a paged upload. The image is split into 2048-byte pages of 128
 * blocks of 16 bytes, and each page is tracked by a PageData. The caller moves through pages and
 * blocks with StartPageBlock, SetCurrentPageBlock, BlockWritten and BlockError between Start and
 * Stop. FirmwareBytes must be set first: it builds a zero-padded copy and fresh pages. The other
 * properties derive progress, byte counts, elapsed time and rates from the current page and block
 * position and the upload state.
 */
namespace Syrovio.Bt.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Syrovio.Bt.Core.Utils;

    public class FirmwareDataToUpload
    {
        public enum UploadStates
        {
            NotUploaded,
            InProgress,
            EndUpload,
            Uploaded,
            Error,
        }

        public enum UploadTypes
        {
            Fast,
            HiSpeed
        }

        /// <summary>
        /// The array as given to FirmwareBytes, used for size, CRC and
        /// GetOrigFirmwarePageBlockChunk.
        /// </summary>
        private byte[] _originalFirmwareBytes;   //!< memory array
        /// <summary>
        /// A copy padded with zeros to a whole number of 2048-byte pages.
        /// </summary>
        private byte[] _firmwareToUpload;   //!< memory array

        private int _totalPages;        //!< total number of pages
        private int _totalBlocks;       //!< total number of blocks

        private byte _pageIndex;         //!< index of current page being uploaded
        private byte _blockIndex;       //!< index of current block being uploaded

        /// <summary>
        /// The point where the current transfer started, set by StartPageBlock.
        /// CurrentBytesUploaded counts from here.
        /// </summary>
        private byte _pageStartIndex;   //!< index of first page being uploaded
        private byte _blockStartIndex;  //!< index of first block being uploaded

        private DateTime _uploadTimeStart;
        private DateTime _uploadTimeStop;

        /// <summary>
        /// Counts every block attempt reported through BlockWritten or BlockError, including failed
        /// ones and repeats.
        /// </summary>
        private int _nrOfBlocksTrulyTransmitted = 0;

        public UploadTypes UploadType { get; set; }

        public PageData[] Pages { get; set; }

        public byte[] FirmwareBytes
        {
            get
            {
                return _originalFirmwareBytes;

            }
            set
            {
                _originalFirmwareBytes = value;

                // Uses ceiling division. 5000 bytes give 3 pages and 313 blocks, and the padded
                // copy is 6144 bytes whose last 1144 bytes are zero.
                _totalPages = GetTotalChunks(_originalFirmwareBytes.Length, 2048);
                _totalBlocks = GetTotalChunks(_originalFirmwareBytes.Length, 16);

                _firmwareToUpload = new byte[_totalPages * 2048];

                Array.Copy(_originalFirmwareBytes, 0, _firmwareToUpload, 0, _originalFirmwareBytes.Length);

                // Replacing the firmware discards all page and block progress.
                InitializePages();

                _nrOfBlocksTrulyTransmitted = 0;

            }
        }

        public byte DeviceId
        {
            get; set;
        }

        public uint FirmwareSize
        {
            get
            {
                return (uint)(_originalFirmwareBytes.Length);
            }
        }

        public ushort FirmwareCrc16
        {
            get
            {
                // The CRC covers only the original bytes, not the padding.
                return Crc.CalcCrc16(_originalFirmwareBytes, _originalFirmwareBytes.Length);
            }
        }

        public int FirmwareTotalSize
        {
            get
            {
                // The padded length, always a multiple of 2048; UploadProgress divides by it.
                return _firmwareToUpload.Length;
            }
        }

        public UploadStates UploadState { get; set; }

        public int TotalPages { get { return _totalPages; } }

        public int TotalBlocks
        {
            get { return _totalBlocks; }
        }

        public byte PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public byte BlockIndex
        {
            get
            {
                // Reading this has a side effect: it stores the first block of the current page
                // not yet uploaded as the current block index. When every block is uploaded,
                // GetFirstBlockIndex returns -1, which the byte cast turns into 255 in an
                // unchecked context.
                _blockIndex = (byte)Pages[_pageIndex].GetFirstBlockIndex();
                return _blockIndex;
            }
        }

        public byte CurrentBlockIndex
        {
            get
            {
                // Unlike BlockIndex, returns the stored index without looking at the page.
                return _blockIndex;
            }
            set
            {
                _blockIndex = value;
            }
        }

        public byte PageStartIndex
        {
            get { return _pageStartIndex; }
        }

        public byte BlockStartIndex
        {
            get { return _blockStartIndex; }
        }

        public int NrOfBlocksTrulyTransmitted
        {
            get { return _nrOfBlocksTrulyTransmitted; }
        }

        public int NrOfPagesTrulyTransmitted
        {
            // Adds up ReTry over all uploaded pages, so a page that needed two starts counts
            // twice. Gives 0 when no pages exist yet.
            get { return Pages?.Where(x => x.State == PageData.PageStates.Uploaded).Sum(x => x.ReTry) ?? 0; }
        }

        public int CurrentBytesUploaded
        {
            get
            {
                // Counts bytes moved since StartPageBlock and treats pages before the current one
                // as full. Example: starting at page 2 block 10 and now on page 3 with 5 blocks
                // uploaded gives 2048 + 80 - 160 = 1968. The FirmwareSize check keeps Pages from
                // being read before firmware is set.
                return FirmwareSize > 0 ? (_pageIndex - _pageStartIndex) * 2048 + Pages[_pageIndex].BlocksUploaded * 16 - _blockStartIndex * 16 : 0;
            }
        }

        public int TotalBytesUploaded
        {
            get
            {
                // The same count measured from page 0. Page 1 with 64 blocks uploaded gives 2048 +
                // 1024 = 3072.
                return FirmwareSize > 0 ? (_pageIndex * 2048 + Pages[_pageIndex].BlocksUploaded * 16) : 0;
            }
        }

        public int TotalBlockUploaded
        {
            get
            {
                return FirmwareSize > 0 ? (TotalBytesUploaded / 16) : 0;
            }
        }

        public int TotalPageUploaded
        {
            get
            {
                return FirmwareSize > 0 ? (TotalBytesUploaded / 2048) : 0;
            }
        }

        public double TimeElapsedInSeconds
        {
            get
            {
                switch (UploadState)
                {
                    case UploadStates.InProgress:
                    case UploadStates.EndUpload:
                    case UploadStates.Error:
                        // Running and failed states measure up to now. Only Uploaded has a fixed
                        // stop time, because Stop records it only on success.
                        return (DateTime.Now - _uploadTimeStart).TotalSeconds;
                    case UploadStates.Uploaded:
                        return (_uploadTimeStop - _uploadTimeStart).TotalSeconds;
                    case UploadStates.NotUploaded:
                    default:
                        return 0;
                }
            }
        }

        public double TimeLeftInSeconds
        {
            get
            {
                switch (UploadState)
                {
                    case UploadStates.InProgress:
                        // Divides the remaining bytes of the original image by the overall rate
                        // from SpeedRateBs.
                        if (this.SpeedRateBs != 0) //WorkAround to avoid division by Zero
                            return (this.FirmwareSize - this.TotalBytesUploaded) / this.SpeedRateBs;
                        else
                            return 0;

                    case UploadStates.NotUploaded:
                    case UploadStates.Uploaded:
                    case UploadStates.EndUpload:
                    case UploadStates.Error:
                    default:
                        return 0;
                }
            }
        }

        public double UploadProgress
        {
            get
            {
                switch (UploadState)
                {
                    case UploadStates.InProgress:
                    case UploadStates.Error:
                        // Measured against the padded size: 3072 of 6144 bytes gives 0.5. In the
                        // Error state it keeps showing the fraction reached.
                        return (((double)TotalBytesUploaded) / FirmwareTotalSize);
                    case UploadStates.EndUpload:
                    case UploadStates.Uploaded:
                        return 1D;
                    case UploadStates.NotUploaded:
                    default:
                        return 0;
                }
            }
        }

        public FirmwareDataToUpload()
        {
            // The empty arrays let FirmwareSize, FirmwareCrc16 and the byte-count properties work
            // before firmware is set. Pages stays null until then.
            _originalFirmwareBytes = new byte[0];
            _firmwareToUpload = new byte[0];
            UploadState = UploadStates.NotUploaded;
            UploadType = UploadTypes.Fast;
        }

        /// <summary>
        /// Initializes the page data.
        /// </summary>
        private void InitializePages()
        {
            this.Pages = new PageData[_totalPages];

            for (int i = 0; i < this.Pages.Length; i++)
            {
                this.Pages[i] = new PageData();
            }
        }

        public void StartPageBlock(byte pageIndex, byte blockIndex)
        {
            // Remembers the resume point before moving there, so CurrentBytesUploaded and
            // SpeedRateBs cover only this session.
            this._pageStartIndex = pageIndex;
            this._blockStartIndex = blockIndex;
            this.SetCurrentPageBlock(pageIndex, blockIndex);
        }

        /// <summary>
        /// Sets the current block index.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="blockIndex">Index of the block.</param>
        public void SetCurrentPageBlock(byte pageIndex, byte blockIndex)
        {
            this.PageIndex = pageIndex;
            this.CurrentBlockIndex = blockIndex;
        }

        /// <summary>
        /// Blocks the written.
        /// </summary>
        public void BlockWritten()
        {
            // Marks the block in the current page; the page's own state is not changed here.
            this.Pages[_pageIndex].SetBlockUploaded(_blockIndex);
            this._nrOfBlocksTrulyTransmitted++;

        }
        /// <summary>
        /// Blocks the error.
        /// </summary>
        public void BlockError()
        {
            // Clears the block's flag so that BlockIndex finds the block again. The attempt
            // counter still rises, as it does for a success.
            this.Pages[_pageIndex].SetBlockUploaded(_blockIndex, false);
            this._nrOfBlocksTrulyTransmitted++;
        }
        /// <summary>
        /// Starts upload tracking.
        /// </summary>
        public void Start()
        {
            this.UploadState = UploadStates.InProgress;
            this._uploadTimeStart = DateTime.Now;
        }

        /// <summary>
        /// Stops upload tracking.
        /// </summary>
        public void Stop()
        {
            var timeNow = DateTime.Now;

            // Sets Uploaded only when every page reports Uploaded. Otherwise it sets Error and
            // records no stop time.
            if (!this.Pages.Any(x => x.State != PageData.PageStates.Uploaded))
            {
                this._uploadTimeStop = timeNow;
                this.UploadState = UploadStates.Uploaded;
            }
            else
            {
                this.UploadState = UploadStates.Error;
            }
        }

        public double SpeedRateBs
        {
            get
            {
                double diff;
                switch (this.UploadState)
                {
                    case UploadStates.InProgress:
                    case UploadStates.EndUpload:
                    case UploadStates.Error:
                    case UploadStates.Uploaded:
                        diff = this.TimeElapsedInSeconds; ;
                        if (diff <= 0)
                            return 0;//WorkAround to avoid division by Zero
                        // Divides bytes since the start point, not total bytes, by the whole
                        // elapsed time. For example, 1968 bytes over 2 s gives 984 B/s.
                        return this.CurrentBytesUploaded / diff;

                    case UploadStates.NotUploaded:
                    default:
                        return 0;

                }
            }
        }

        public double SpeedRateMaxBs
        {
            get
            {
                switch (this.UploadState)
                {
                    case UploadStates.InProgress:
                    case UploadStates.EndUpload:
                    case UploadStates.Error:
                    case UploadStates.Uploaded:
                        // Returns the fastest per-page rate among uploaded pages, or the overall
                        // rate when no page has finished.
                        if (this.Pages.Any(x => x.State == PageData.PageStates.Uploaded))
                            return (this.Pages.Where(x => x.State == PageData.PageStates.Uploaded).Max(x => x.SpeedRateBs));
                        else
                            return this.SpeedRateBs;
                    case UploadStates.NotUploaded:
                    default:
                        return 0;

                }
            }
        }

        public double SpeedRateMinBs
        {
            get
            {
                switch (this.UploadState)
                {
                    case UploadStates.InProgress:
                    case UploadStates.EndUpload:
                    case UploadStates.Error:
                    case UploadStates.Uploaded:
                        // Returns the slowest per-page rate among uploaded pages, or the overall
                        // rate when no page has finished.
                        if (this.Pages.Any(x => x.State == PageData.PageStates.Uploaded))
                            return (this.Pages.Where(x => x.State == PageData.PageStates.Uploaded).Min(x => x.SpeedRateBs));
                        else
                            return this.SpeedRateBs;
                    case UploadStates.NotUploaded:
                    default:
                        return 0;


                }
            }
        }


        public bool IsLastBlockToUpload
        {
            get
            {
                // Compares a linear block position, at 128 blocks per page, with TotalBlocks. With
                // 313 blocks this turns true at page 2 block 57, the position after the last block
                // 312 (page 2 block 56).
                return (128 * this._pageIndex + this._blockIndex >= this.TotalBlocks);
            }
        }

        private int GetTotalChunks(int totalSize, int chunkSize)
        {
            // Rounds up: 5000 / 2048 gives 2 with remainder 904, so the result is 3.
            return (totalSize / chunkSize) + ((totalSize % chunkSize) == 0 ? 0 : 1);
        }

        public IEnumerable<byte> GetFirmwareChunk(byte chunkIndex, int chunkSize)
        {
            // Reads from the padded copy. Because the index is a byte, the furthest chunk it can
            // reach starts at 255 times chunkSize.
            return _firmwareToUpload?.Skip(chunkSize * chunkIndex).Take(chunkSize);
        }

        public IEnumerable<byte> GetFirmwarePageBlockChunk(byte pageIndex, byte blockIndex)
        {
            // Reads the padded copy, so any block inside the pages yields 16 bytes.
            return _firmwareToUpload?.Skip((pageIndex * 2048) + (blockIndex * 16)).Take(16);
        }

        public IEnumerable<byte> GetOrigFirmwarePageBlockChunk(byte pageIndex, byte blockIndex)
        {
            // Reads the original bytes, so the last block can be short. With 5000 bytes, page 2
            // block 56 starts at 4992 and yields 8 bytes.
            return _originalFirmwareBytes?.Skip((pageIndex * 2048) + (blockIndex * 16)).Take(16);
        }
    }
}
