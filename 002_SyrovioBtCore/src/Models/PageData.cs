/*
 * Tracks the upload of one firmware page as 128 BlockData flags plus a state, a start counter and
 * timestamps. Start opens an attempt, blocks are flagged through SetBlockUploaded or
 * SetPageDataError, and Stop closes the attempt as Uploaded or Error. Elapsed time and rate are
 * measured from the first start onward. Setting State to Error through the property clears all
 * block flags, while some paths set the field directly to keep them.
 */
namespace Syrovio.Bt.Core.Models
{
    using System;
    using System.Linq;
    using Utils;

    public class PageData
    {
        private PageStates _pageState;

        private DateTime _uploadTimeStart;
        private DateTime _uploadTimeStop;

        private DateTime _currentUploadTimeStart;
        private DateTime _currentUploadTimeStop;

        private BlockData[] _blocksUploaded;

        public PageStates State
        {
            get { return _pageState; }
            set 
            { 
                _pageState = value;
                if (_pageState == PageStates.Error)
                {
                    //If the state is error, the page will uploaded again So the blocks should be reinitialized
                    this.InitializeBlocks();
                }
            }
        }

        /// <summary>
        /// Number of times the page is been upload started (repeated)
        /// </summary>
        public int ReTry { get; set; }

        /// <summary>
        /// Gets the upload time consummed.
        /// </summary>
        /// <value>The upload time.</value>
        public TimeSpan UploadTime { get; }

        public TimeSpan CurrentUploadTime { get; }

        public bool HasBlocksToUpload
        {
            get
            {
                return _blocksUploaded.Any(x => x.Uploaded == false);
            }
        }

        public int BlocksUploaded
        {
            get
            {
                return _blocksUploaded.Count(x => x.Uploaded == true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PageData"/> class.
        /// </summary>
        public PageData()
        {
            // The setter touches the blocks only on Error, so setting NotUploaded here does not
            // read the still-null array.
            this.State = PageStates.NotUploaded;
            this.InitializeBlocks();
            this.ReTry = 0;
        }

        public int GetFirstBlockIndex()
        {
            // Returns -1 when every block is uploaded.
            return _blocksUploaded.FirstOrDefault(x => x.Uploaded == false)?.Index ?? - 1;
        }

        public void InitializeBlocks()
        {
            // 128 blocks of 16 bytes cover one 2048-byte page.
            _blocksUploaded = new BlockData[128];
            for (int i = 0; i < _blocksUploaded.Length; i++)
            {
                _blocksUploaded[i] = new BlockData();
                _blocksUploaded[i].Index = i;
                _blocksUploaded[i].Uploaded = false;
                
            }
        }

        public void SetPageDataError(byte[] bitMaskBytes)
        {
                int bitPosition, byteIndex;
                bool bitValue;
                for (int i = 0; i < _blocksUploaded.Length; i++)
                {
                    // Block i reads bit i % 8 of byte i / 8; for example, block 13 reads bit 5 of
                    // byte 1. The array therefore needs at least 16 bytes, and a set bit marks the
                    // block as uploaded.
                    bitPosition = i % 8;
                    byteIndex = i/8;
                    bitValue = bitMaskBytes[byteIndex].GetMultiBit((byte)bitPosition, 1) == 1;

                    _blocksUploaded[i].Uploaded = bitValue;
                }

            // Stop(false, false) writes Error to the field directly, which keeps the flags just
            // loaded instead of clearing them.
            this.Stop(false, false);
        }

        /// <summary>
        /// Sets the block uploaded.
        /// </summary>
        /// <param name="blockId">The block id.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetBlockUploaded(int blockId, bool value = true)
        {
           // blockId must lie between 0 and 127, the array's bounds.
           this._blocksUploaded[blockId].Uploaded = value;
        }

        /// <summary>
        /// Determines whether [is block uploaded].
        /// </summary>
        /// <param name="blockId">The block id.</param>
        /// <returns></returns>
        public bool IsBlockUploaded(byte blockId)
        {
            return this._blocksUploaded[blockId].Uploaded;
        }


        /// <summary>
        /// Starts upload tracking.
        /// </summary>
        public void Start()
        {
            var timeNow = DateTime.Now;
            // The overall start time is set only on the first attempt, so TimeElapsedInSeconds and
            // SpeedRateBs span all retries. ReTry counts every start.
            if (ReTry == 0 && State == PageStates.NotUploaded)
            {
                this._uploadTimeStart = timeNow;
            }
            this._currentUploadTimeStart = timeNow;
            this.ReTry++;
            this.State = PageStates.InProgress;
        }

        /// <summary>
        /// Stops upload tracking.
        /// </summary>
        public void Stop(bool transmissionSuccessful, bool forceErrorStateAndInitializePage = true)
        {
            var timeNow = DateTime.Now;

            if (transmissionSuccessful)
            {
                this._uploadTimeStop = timeNow;

                this._currentUploadTimeStop = timeNow;

                this.State = PageStates.Uploaded;
            }
            else
            {
                this._currentUploadTimeStop = timeNow;

                // Through the property, Error clears all block flags; the else branch sets the
                // field and keeps them.
                if (forceErrorStateAndInitializePage)
                {
                    this.State = PageStates.Error;
                }
                else
                {
                    this._pageState = PageStates.Error;
                }
            }
        }

        public double TimeElapsedInSeconds
        {
            get
            {
                switch (this.State)
                {
                    case PageStates.InProgress:
                    case PageStates.EndUpload:
                    case PageStates.Error:
                        // Measured from the first start, so a retried page shows the total time of
                        // all attempts.
                        return ( DateTime.Now - this._uploadTimeStart).TotalSeconds;
                    case PageStates.Uploaded:
                        return (this._uploadTimeStop - this._uploadTimeStart).TotalSeconds;
                    case PageStates.NotUploaded:
                    default:
                        return 0;

                }
            }
        }

        public double SpeedRateBs
        {
            get
            {
                switch (this.State)
                {
                    case PageStates.InProgress:
                    case PageStates.EndUpload:
                    case PageStates.Error:
                    case PageStates.Uploaded:
                        // One 2048-byte page over the elapsed time; for example, 0.5 s gives 4096
                        // B/s.
                        return  2048 / this.TimeElapsedInSeconds;

                    case PageStates.NotUploaded:
                    default:
                        return 0;

                }
            }
        }

        public enum PageStates
        {
            NotUploaded,
            InProgress,
            EndUpload,
            Uploaded,
            Error,
        }
    }
}
