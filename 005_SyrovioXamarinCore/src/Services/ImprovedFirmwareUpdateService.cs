/*
 * Uploads a controller firmware image over BLE and reports its progress to subscribers through
 * Prism events. BeginOrResumeFirmwareTransferAsync picks one of two paths from the controller's
 * current firmware version. The legacy path hands the whole file to one file-data write. The
 * improved path writes a file-info header, then sends 16-byte blocks inside 2048-byte pages and
 * waits for block and page notifications that arrive through OnFirmwareNotification. Those
 * handlers and the send loop share the page/block indexes and two TaskCompletionSources, so the
 * loop must create each source before it writes a block. Both paths end by checking the
 * controller's status CRC flag and, if it is valid, writing PerformUpdate.
 */
namespace Syrovio.Xamarin.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Common;
    using Common.Contracts;
    using Common.Extensions;
    using Common.Services;
    using Common.Utils;
    using ControllerCommunication;
    using ControllerCommunication.BleParameterHandling;
    using ControllerCommunication.BleParameters;
    using ControllerCommunication.BleParameters.FirmwareUpdate;
    using Contracts;
    using Events;
    using Messages.CurrentController;
    using Newtonsoft.Json;
    using Plugin.BLE.Abstractions.Extensions;
    using Prism.Events;
    using Resources;
    using Utils;
    using global::Xamarin.Forms;

    /// <summary>
    /// An instance tracks one upload at a time through _cancellationTokenSource. The improved
    /// path's position lives in the page/block fields that the notification handlers move forward.
    /// </summary>
    public class ImprovedFirmwareUpdateService : IImprovedFirmwareUpdateService
    {
        #region Definitions

        /// <summary>
        /// Message types to be reported by the background task
        /// </summary>
        private enum FirmwareUpdateMessageType
        {
            /// <summary>
            /// Each value maps to one Prism event in SendFirmwareUpdateMessage.
            /// </summary>
            ProgressTick,
            UpdateStarted,
            UpdateFinished
        }
        #endregion

        #region Defs
        /// <summary>
        /// Milliseconds the legacy path waits after the data transfer before it reads the status
        /// package. The field is static and writable, so a change applies to every instance.
        /// </summary>
        public static int FirmwarePerformUpdateDelay = 500;

        public static readonly Version ImprovedFirmwareVersion = new Version (2, 2, 0);

        /// <summary>
        /// Longest wait, in milliseconds, for each block or page notification before the send loop
        /// moves on.
        /// </summary>
        public const int NotificationTimeout = 5000; // 5 seconds
        /// <summary>
        /// Firmware bytes per block write. The payload adds one leading byte that holds the block
        /// index, so each write is at most 17 bytes.
        /// </summary>
        public const int BlockSize = 16;
        /// <summary>
        /// Bytes per page; the controller acknowledges each page separately through OnPageOk.
        /// </summary>
        public const int PageSize = 2048;

        /// <summary>
        /// 2048 / 16 = 128 blocks, so block indexes run 0–127 and the absolute block number is 128
        /// × page + block.
        /// </summary>
        private static readonly int TotalBlocksPerPage = GetTotalChunks (PageSize, BlockSize);
        #endregion

        #region File names
        public const string FirmwareInfoFile = "Info.txt";
        public const string FirmwareFolder = "ControllerFirmware";
        #endregion

        #region Fields
        private readonly IBleControllerManager _controllerManager;
        private readonly ILocalNotificationService _localNotifications;
        private readonly IUserService _userService;
        private readonly IFileLoaderService _fileLoaderService;
        private readonly ILocalizationService _localizationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Image loaded by the improved path; read by the payload builder and by the finish
        /// message.
        /// </summary>
        private byte[] _firmwareBytes;
        /// <summary>
        /// Position of the next block to send. It is set by the upload setup and by the
        /// notification handlers, and read at the top of each loop pass.
        /// </summary>
        private byte _currentPageIndex;
        private byte _currentBlockIndex;
        /// <summary>
        /// Ceiling counts for _firmwareBytes: 5000 bytes gives 3 pages and 313 blocks.
        /// </summary>
        private int _totalPages;
        private int _totalBlocks;
        /// <summary>
        /// Non-null while an upload owns it; IsUpdating and every cancellation go through this
        /// field.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Recreated before each block write; OnBlockOk completes it with true and OnBlockError
        /// with false.
        /// </summary>
        private TaskCompletionSource<bool> _blockSendTaskCompletionSource;
        /// <summary>
        /// Recreated together with the block source; OnPageOk completes it, and the loop waits on
        /// it only after a page's last block.
        /// </summary>
        private TaskCompletionSource<bool> _pageOkTaskCompletionSource;

        /// <summary>
        /// Cached remote header, reused by GetRemoteInfoPackageAsync until TryCancelCurrentUpload
        /// clears it.
        /// </summary>
        private FileInfoPackage _remoteInfoPackage;
        #endregion

        #region Properties
        /// <summary>
        /// Loaded from the embedded info.json or replaced by SetFirmwareFile; entries are matched
        /// to the active controller by ControllerType.
        /// </summary>
        public List<FirmwareDescription> FirmwareDescriptionList { get; private set; }
        #endregion

        private IBleController ActiveController => _controllerManager.ActiveController;

        #region Constructor
        public ImprovedFirmwareUpdateService (
            IBleControllerManager controllerManager,
            ILocalNotificationService localNotifications,
            IUserService userService,
            IFileLoaderService fileLoaderService,
            ILocalizationService localizationService,
             IEventAggregator eventAggregator)
        {
            _controllerManager = controllerManager;
            _localNotifications = localNotifications;
            _userService = userService;
            _fileLoaderService = fileLoaderService;
            _localizationService = localizationService;
            _eventAggregator = eventAggregator;
            // Loaded here because IsUpdateAllowed, NewVersion and GetRightFirmwareDescription read
            // the list without a null check.
            LoadFirmwareDescriptions ();
            // A lost connection cancels the upload, and firmware-updater notifications drive the
            // page/block state.
            eventAggregator.GetEvent<ActiveControllerConnectionStateEvent> ().Subscribe (OnActiveControllerConnectionChanged);
            eventAggregator.GetEvent<FirmwareUpdateEvent> ().Subscribe (OnFirmwareNotification);


            // Going to the background disconnects the controller, except while an update runs.
            MessagingCenter.Subscribe<SyrovioFormsApp> (this, "AppGoOfflineMessage", OnAppGoOffline);
        }
        #endregion


        private void OnAppGoOffline (SyrovioFormsApp app)
        {
            // Skipped while IsUpdating, so backgrounding the app does not drop the link
            // mid-transfer.
            if (_controllerManager.ActiveController != null && !IsUpdating)
            {
                _controllerManager.DisconnectControllerForBackGroundAsync (_controllerManager.ActiveController);
            }
        }


        private void OnActiveControllerConnectionChanged (ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            var state = controllerConnectionStateMessage.ControllerState;
            switch (state)
            {
                case ControllerState.Disconnected:
                case ControllerState.OutOfReach:
                    // Only these two states stop the upload; a later call may resume from the
                    // controller's WrittenPages.
                    TryCancelCurrentUpload();
                    break;
            }
        }


        #region Update state

        /// <summary>
        /// True from the moment an upload stores its token source until that source is cancelled or
        /// cleared; this covers the legacy path too.
        /// </summary>
        public bool IsUpdating => _cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested;

        /// <summary>
        /// Determines whether user with current configuration can update controller
        /// </summary>
        public bool IsUpdateAllowed()
        {
            if (ActiveController == null)
            {
                return false;
            }

            // Baseline that the role rules compare against: 0.0.0 for most types, 2.1.4 for Dali
            // and Switch.
            var improvedUpdateFrom = new Version (0, 0, 0);

            if (ActiveController.Type == ControllerType.Dali || ActiveController.Type == ControllerType.Switch)
            {
                improvedUpdateFrom = new Version (2, 1, 4);
            }

            var currentFwVersion = new Version (ActiveController.ControllerInfo.FwVersion);

            // Demo and unset controllers never qualify, whatever the user's role.
            if (ActiveController.State == ControllerState.Demo || ActiveController.State == ControllerState.None)
            {
                return false;
            }

            var firmware = FirmwareDescriptionList.FirstOrDefault (d => d.ControllerType == ActiveController.Type);

            if (firmware == null)
            {
                return false;
            }

            // For this role, only a controller exactly at the baseline and below the packaged
            // version qualifies. A Dali on 2.1.4 with 2.3.0 available passes; for types whose
            // baseline is 0.0.0, only firmware 0.0.0 passes.
            if (_userService.IsSpecialUser)
            {
                if (currentFwVersion == improvedUpdateFrom && currentFwVersion < NewVersion)
                    return true;
            }
            else if (_userService.IsTestUser)
            {
                // Anything above the baseline, up to and including the packaged version,
                // qualifies, so reinstalling the same version is allowed.
                if (currentFwVersion > improvedUpdateFrom && currentFwVersion <= NewVersion)
                    return true;
            }
            else
            {
                // This role passes once a controller, a usable state and a matching description
                // exist.
                if (_userService.IsGod)
                    return true;

                // The controller must be older than the description, or inside the 2.2.0–2.2.4
                // override range, and still above the baseline. A Switch on 2.1.4 therefore fails
                // even when 2.3.0 is available.
                if (currentFwVersion < firmware.Version || IsVersionToBeOverridden (currentFwVersion))
                {
                    if (currentFwVersion > improvedUpdateFrom)
                        return true;
                }
            }

            return false;
        }

        private void SetCurrentPageAndResetBlock (byte page)
        {
            _currentPageIndex = page;
            _currentBlockIndex = 0;
        }

        private void SetCurrentBlock (byte value)
        {
            // Clamps the index to 127. An OnBlockOk for block 127 asks for 128, which is held at
            // 127 until OnPageOk moves to the next page. If that page notification never comes,
            // the loop sends block 127 again.
            _currentBlockIndex = value >= TotalBlocksPerPage ? (byte)(TotalBlocksPerPage - 1) : value;
        }

        /// <summary>
        /// Snapshots both indexes so one loop pass works with a single pair even if a handler
        /// changes the fields meanwhile.
        /// </summary>
        private Tuple<byte, byte> ReadCurrentPageBlock ()
        {
            var currentBlock = _currentBlockIndex;
            return Tuple.Create (_currentPageIndex, currentBlock);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Called when status notification is received from the firmware update process
        /// indicating that the client controller has finished processing the previous block
        /// </summary>
        /// <param name="parameter"></param>
        private void OnFirmwareNotification (PcsParameter parameter)
        {
            // Other topics on the shared event are ignored, as are property ids the switch does
            // not list.
            if (parameter.ParameterMetaData.TopicId != TopicIds.FirmwareUpdater)
                return;

            Logger.Current.Debug ($"--------------------------------------OnFirmwareNotification Data = {string.Join (",", parameter.Data)}");
            Logger.Current.Debug ($"--------------------------------------OnFirmwareNotification Property Id= {(FirmwarePropertyIds)parameter.ParameterMetaData.PropertyId}");
            switch ((FirmwarePropertyIds)parameter.ParameterMetaData.PropertyId)
            {
                case FirmwarePropertyIds.OnBlockOk:
                    OnBlockOk (parameter);
                    break;
                case FirmwarePropertyIds.OnPageOk:
                    OnPageOk (parameter);
                    break;
                case FirmwarePropertyIds.OnBlockError:
                    OnBlockError (parameter);
                    break;
            }
        }

        private void OnPageOk (PcsParameter parameter)
        {
            // Data[0] is the acknowledged page. An empty Data array reads as 0 through
            // FirstOrDefault, so the next page becomes 1.
            var nextPage = (byte)(parameter.Data.FirstOrDefault () + 1);

            // After the final page the indexes stay as they are and only the waiter is released;
            // the send loop then finalizes.
            if (nextPage >= _totalPages)
            {
                _pageOkTaskCompletionSource.TrySetResult (true);
                return;
            }

            SetCurrentPageAndResetBlock (nextPage);

            // Releases the loop only after the indexes point at block 0 of the new page, so its
            // next read sends that block.
            _pageOkTaskCompletionSource.TrySetResult (true);

            Logger.Current.Debug ($"--------------------------------------Page OK Next Page= {nextPage}");
        }

        private void OnBlockOk (PcsParameter parameter)
        {
            // The next block is the acknowledged index plus one, clamped by SetCurrentBlock.
            var nextBlock = (byte)(parameter.Data.FirstOrDefault () + 1);
            SetCurrentBlock (nextBlock);
            _blockSendTaskCompletionSource.TrySetResult (true);
            Logger.Current.Debug ($"--------------------------------------Block OK Next block= {nextBlock}");
        }

        private void OnBlockError (PcsParameter parameter)
        {
            // The controller names the block to resend. The false result fails the loop's wait, so
            // that block is sent next.
            SetCurrentBlock (parameter.Data.FirstOrDefault ());
            _blockSendTaskCompletionSource.TrySetResult (false);
            Logger.Current.Debug ("--------------------------------------Block ERROR");
        }
        #endregion

        #region Upload

        public Task BeginOrResumeFirmwareTransferAsync (CancellationToken cancellationToken)
        {
            // IsLegacy reads the active controller's firmware version, so a controller must be
            // active here.
            if (IsLegacy)
                return LegacyUploadAsync (cancellationToken);
            else
                return ImprovedBeginOrResumeFirmwareTransferAsync (cancellationToken);


        }
        private FileInfoPackage CreateFileInfoPackage (byte[] firmwareBytes, FirmwareDescription firmwareDescription)
        {
            // Builds the header the controller checks before accepting data: size, CRC16 over the
            // whole image, target version, and notification flow control switched on. Only the
            // first true flag among DaliBt, DaliEcoBt, LuxEye and Zigbee is copied; the others
            // keep the package defaults.
            var firmwarePackage = ActiveController.ParameterFactory.CreateFileInfoPackageParameter ();
            firmwarePackage.FileSize = (uint)firmwareBytes.Length;
            firmwarePackage.FileCRC16 = Utils.Utils.calcCRC16 (firmwareBytes, firmwareBytes.Length);
            firmwarePackage.FirmwareVersion = firmwareDescription.Version;
            firmwarePackage.AllowAnyVersion = false;
            firmwarePackage.UseNotificationsFlowControl = true;

            if (firmwareDescription.IsDaliBt)
            {
                firmwarePackage.IsDALIBT = firmwareDescription.IsDaliBt;
            }
            else if (firmwareDescription.IsDaliEcoBt)
            {
                firmwarePackage.IsDALIecoBT = firmwareDescription.IsDaliEcoBt;
            }
            else if (firmwareDescription.IsLuxEye)
            {
                firmwarePackage.IsLuxEye = firmwareDescription.IsLuxEye;
            }
            else if (firmwareDescription.IsZigbee)
            {
                firmwarePackage.IsZigbee = firmwareDescription.IsZigbee;
            }

            return firmwarePackage;
        }

        private bool IsLegacy
        {
            get
            {
                var currentFwVersion = new Version (ActiveController.ControllerInfo.FwVersion);

                // DaliBt and DaliEcoBt use the legacy path up to and including 1.1.0. Every other
                // type uses it below 2.2.0, so 2.1.9 is legacy and 2.2.0 is not.
                if (ActiveController.Type == ControllerType.DaliEcoBt || ActiveController.Type == ControllerType.DaliBt)
                {
                    return currentFwVersion <= new Version (1, 1, 0);
                }
                Logger.Current.Debug ($"Current FW version is {currentFwVersion} < {ImprovedFirmwareVersion}, using leagacy.");
                return currentFwVersion < ImprovedFirmwareVersion;
            }
        }

        public async Task ImprovedBeginOrResumeFirmwareTransferAsync (CancellationToken cancellationToken)
        {
            try
            {
                // Stops any running improved loop first. That loop sees its cancelled source,
                // exits and disposes it, while this call gets a fresh source.
                TryCancelCurrentUpload ();

                // create new cancellationTokenSource and register cancellationToken from parent task from caller
                _cancellationTokenSource = new CancellationTokenSource ();
                // The lambda reads the field when it runs, so cancelling the caller's token
                // cancels whichever source the field holds at that moment.
                cancellationToken.Register (() => _cancellationTokenSource?.Cancel ());

                var firmwareDescription = GetRightFirmwareDescription ();
                _firmwareBytes = _fileLoaderService.GetFileAsBytes (firmwareDescription.FirmwareFolder, firmwareDescription.FileName);
                // Counts are ceiling divisions: 5000 bytes gives 3 pages and 313 blocks.
                _totalPages = GetTotalChunks (_firmwareBytes.Length, PageSize);
                _totalBlocks = GetTotalChunks (_firmwareBytes.Length, BlockSize);

                // Reads what the controller already holds, to choose between resuming and
                // restarting.
                var remoteInfoPackage = await GetRemoteInfoPackageAsync (forceUpdate: true);
                var localInfoPackage = CreateFileInfoPackage (_firmwareBytes, firmwareDescription);

                // Resumes only when the controller holds a partial copy of this exact image (same
                // version, size and CRC) with at least one page, but not all, written. With 3
                // pages, WrittenPages 2 resumes at page 2, while 0 or 3 restarts at page 0. The
                // matching remote header is written back before resuming.
                if (remoteInfoPackage.FirmwareVersion == localInfoPackage.FirmwareVersion &&
                    remoteInfoPackage.FileSize == localInfoPackage.FileSize &&
                    remoteInfoPackage.FileCRC16 == localInfoPackage.FileCRC16 &&
                    remoteInfoPackage.WrittenPages > 0 &&
                    remoteInfoPackage.WrittenPages < _totalPages)
                {
                    await remoteInfoPackage.SetAsync (cancellationToken);
                    _currentPageIndex = remoteInfoPackage.WrittenPages;
                }
                else
                {
                    await localInfoPackage.SetAsync (cancellationToken);
                    _currentPageIndex = 0;
                }

                // Every start or resume begins at block 0 of the chosen page.
                _currentBlockIndex = 0;

                // Progress counts blocks: resuming at page 2 reports 128 × 2 + 0 + 1 = 257 of
                // _totalBlocks.
                ReportCurrentProgress (FirmwareUpdateMessageType.UpdateStarted, _currentPageIndex, _currentBlockIndex);

                // Runs until the source is cancelled, which the loop does itself after finalizing.
                await UploadFirmwareAsync (_cancellationTokenSource);
            }
            catch (Exception e)
            {
                // A failure in setup or in the loop ends the upload and is published as an error
                // on UpdateFinishedEvent.
                TryCancelCurrentUpload ();
                SendFirmwareUpdateErrorMessage ();
                Track.TrackError (e, GetType ().Name, nameof (ImprovedBeginOrResumeFirmwareTransferAsync));
            }
        }

        private static int GetTotalChunks (int totalSize, int chunkSize)
        {
            // Ceiling division: 5000 / 2048 = 2 remainder 904, giving 3; 4096 / 2048 gives 2; a
            // size of 0 gives 0.
            return totalSize / chunkSize + (totalSize % chunkSize == 0 ? 0 : 1);
        }

        private async Task<FileInfoPackage> GetRemoteInfoPackageAsync (bool forceUpdate = false)
        {
            // Created once and reused; TryCancelCurrentUpload clears the cache, so the next upload
            // builds a new one.
            _remoteInfoPackage = _remoteInfoPackage ?? ActiveController.ParameterFactory.CreateFileInfoPackageParameter ();
            await _remoteInfoPackage.GetAsync (forceUpdate);
            return _remoteInfoPackage;
        }

        public async Task<float> CheckFirmwareUpdateStatusAsync (bool forceUpdate = false)
        {
            // Legacy controllers report 0 without a read from the controller.
            if (IsLegacy)
                return 0;

            try
            {
                var remoteInfoPackage = await GetRemoteInfoPackageAsync (forceUpdate);
                var firmwareDescription = GetRightFirmwareDescription ();

                if (firmwareDescription == null)
                    return 0;

                // A partial upload of a different version counts as 0%.
                if (remoteInfoPackage.FirmwareVersion != firmwareDescription.Version)
                {
                    return 0;
                }

                // Uses the description's FileSize rather than loaded bytes, so it works before any
                // upload. FileSize 5000 gives 3 pages, and WrittenPages 1 gives 33.3.
                var totalPages = GetTotalChunks ((int)firmwareDescription.FileSize, PageSize);

                return (remoteInfoPackage.WrittenPages * 100.0f) / totalPages;
            }
            catch (Exception e)
            {
                Track.TrackError (e, GetType ().Name, nameof (CheckFirmwareUpdateStatusAsync));
                return 0;
            }
        }

        private async Task UploadFirmwareAsync (CancellationTokenSource cancellationTokenSource)
        {
            // One data parameter is reused for every block; only the written value changes.
            var parameter = ActiveController.ParameterFactory.CreateParameter<byte[]> (FirmwarePropertyIds.DataPackage, new byte[0]);

            // Keeps retrying until cancelled. Timeouts, block errors and exceptions all come back
            // here and continue with the indexes the handlers left.
            while (!cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    var currentPageBlock = ReadCurrentPageBlock ();

                    var dataBytes = GetFirmwarePageBlockPayload (currentPageBlock.Item1, currentPageBlock.Item2).ToArray ();

                    // Both sources are created before the write, so a notification that arrives
                    // during SetAsync completes this block's source and not the previous one.
                    _blockSendTaskCompletionSource = new TaskCompletionSource<bool> ();
                    _pageOkTaskCompletionSource = new TaskCompletionSource<bool> ();

                    Logger.Current.Debug ($"Sending page {currentPageBlock.Item1} block {currentPageBlock.Item2} payload {dataBytes.ToHexString ()}");

                    await parameter.SetAsync (dataBytes);

                    ReportCurrentProgress (FirmwareUpdateMessageType.ProgressTick, currentPageBlock.Item1, currentPageBlock.Item2);

                    // Retries when the wait reports no notification within NotificationTimeout, or
                    // when the notification was OnBlockError (false). The second await runs only
                    // after the first wait succeeded, so it reads a result that is already set.
                    if (!await _blockSendTaskCompletionSource.Task.WithTimeout (NotificationTimeout) || !await _blockSendTaskCompletionSource.Task)
                    {
                        Logger.Current.Debug($"[FW Update] Timeout/or block error while waitng for block notfication id {currentPageBlock.Item2}. Retrying...");
                        // Completes the abandoned source with false; the next pass replaces it
                        // anyway.
                        _blockSendTaskCompletionSource.TrySetResult (false);
                        continue;
                    }

                    Logger.Current.Debug ($"-------------------------------------------- Page = {currentPageBlock.Item1}, Block = {currentPageBlock.Item2}");

                    // The image's final block can fall mid-page, for example page 2 block 56 in a
                    // 313-block image.
                    var isLastBlock = IsLastBlock (currentPageBlock.Item1, currentPageBlock.Item2);
                    // Waits for the page acknowledgement after block 127 or after the final block.
                    // The timeout result is not checked; OnPageOk is what moves the page index.
                    if (currentPageBlock.Item2 == TotalBlocksPerPage - 1 || isLastBlock)
                    {
                        if (isLastBlock)
                        {
                            Logger.Current.Debug ("-------------------------------------------- await _pageOkTaskCompletionSource.Task.WithTimeout(NotificationTimeout);");
                        }

                        await _pageOkTaskCompletionSource.Task.WithTimeout (NotificationTimeout);

                        if (isLastBlock)
                        {
                            // After the final block it waits one second, verifies and triggers the
                            // update, then cancels its own source so the loop condition ends.
                            await Task.Delay (TimeSpan.FromSeconds (1));
                            await FinalizeFirmwareUploadAsync ();
                            TryCancelCurrentUpload ();
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // Task cancelled do nothing
                }
                catch (Exception e)
                {
                    // Other exceptions are logged, and the loop retries with the current indexes.
                    Logger.Current.Error ("[FW Update] Exception while sending block. Retrying...");
                    Track.TrackError (e, GetType ().Name, nameof (UploadFirmwareAsync));
                }
            }

            // Disposes the source this loop was given, which may no longer be the one in the
            // field.
            cancellationTokenSource.Dispose ();
        }


        private void TryCancelCurrentUpload ()
        {
            try
            {
                // Exceptions from Cancel are swallowed. The finally block clears the cached remote
                // header in every case, so the next read builds a fresh one.
                _cancellationTokenSource?.Cancel ();
                _cancellationTokenSource = null;
            }
            catch (Exception)
            {
                // Ignore
            }
            finally
            {
                _remoteInfoPackage = null;
            }
        }

        private async Task FinalizeFirmwareUploadAsync ()
        {
            Logger.Current.Debug ($"-------------------------------------------- FinalizeFirmwareUploadAsync");

            // The controller's status must confirm the received file's CRC before PerformUpdate is
            // written; otherwise only an error is published.
            if ((await GetStatusAsync ()).IsSentFileCrcValid)
            {
                Logger.Current.Debug ($"-------------------------------------------- FinalizeFirmwareUploadAsync   Ok");

                var performUpdateParameter = ActiveController.ParameterFactory.CreateParameter<int> (FirmwarePropertyIds.PerformUpdate);

                // Waits one second before PerformUpdate, on top of the loop's own one-second wait.
                await Task.Delay (TimeSpan.FromSeconds (1));
                await performUpdateParameter.SetAsync ();

                // The finish message reports the byte length as both the total and the amount
                // transferred.
                SendFirmwareUpdateMessage (FirmwareUpdateMessageType.UpdateFinished, _firmwareBytes.Length, _firmwareBytes.Length, 0);

                // A local notification is shown only while the app is suspended; otherwise the
                // events alone inform the UI.
                if (Syrovio.AppState == AppState.Suspended)
                {
                    _localNotifications.Show (AppResources.FirmWareUpdate, AppResources.FirmwareUpdateSuccessful, 1);
                }
            }
            else
            {
                Logger.Current.Debug ($"-------------------------------------------- FinalizeFirmwareUploadAsync  Not Ok");

                SendFirmwareUpdateErrorMessage ();

                if (Syrovio.AppState == AppState.Suspended)
                {
                    _localNotifications.Show (AppResources.FirmWareUpdate, AppResources.FirmwareUpdateError, 1);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sends the whole image in one file-data write, with progress from its package-sent
        /// callback. It then waits FirmwarePerformUpdateDelay ms, checks the status CRC and writes
        /// PerformUpdate. Exceptions are not caught here; they reach the caller after the finally
        /// block disposes and clears the source.
        /// </summary>
        public async Task LegacyUploadAsync (CancellationToken cancellationToken)
        {
            try
            {
                _cancellationTokenSource = new CancellationTokenSource ();
                cancellationToken.Register (() => _cancellationTokenSource?.Cancel ());

                var firmwareDescription = GetRightFirmwareDescription ();

                // Returns with no events when no description matches; the finally block still
                // clears the source.
                if (firmwareDescription == null)
                    return;

                var performUpdateParameter = ActiveController.ParameterFactory.CreateParameter<int> (FirmwarePropertyIds.PerformUpdate);

                var bytes = _fileLoaderService.GetFileAsBytes (firmwareDescription.FirmwareFolder, firmwareDescription.FileName);

                // UpdateStarted carries the file length in bytes; later ticks pass on the data
                // package's own event args.
                SendFirmwareUpdateMessage (FirmwareUpdateMessageType.UpdateStarted, bytes.Length, 0, 0);

                var firmwarePackage = CreateFileInfoPackage (bytes, firmwareDescription);

                // The header write uses the caller's token. The data write and the delay use the
                // internal source, which the caller's token cancels through the registration.
                await firmwarePackage.SetAsync (cancellationToken);
                await SendFirmwareDataAsync (bytes, _cancellationTokenSource.Token);

                await Task.Delay (FirmwarePerformUpdateDelay, _cancellationTokenSource.Token);

                if ((await GetStatusAsync ()).IsSentFileCrcValid)
                {
                    await performUpdateParameter.SetAsync (cancellationToken);
                    SendFirmwareUpdateMessage (FirmwareUpdateMessageType.UpdateFinished, bytes.Length, bytes.Length, 0);
                }
                else
                {
                    SendFirmwareUpdateErrorMessage ();
                }
            }
            finally
            {
                _cancellationTokenSource?.Dispose ();
                _cancellationTokenSource = null;
            }
        }

        private async Task SendFirmwareDataAsync (byte[] bytes, CancellationToken cancellationToken)
        {
            await ActiveController.ParameterFactory.CreateFileDataPackageParameter (bytes, ParameterHandlerOnLongCharacteristicPackageSent).SetAsync (cancellationToken);
        }

        private void ParameterHandlerOnLongCharacteristicPackageSent (object sender, PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            SendFirmwareUpdateMessage (FirmwareUpdateMessageType.ProgressTick, packageTransmissionEventArgs);
        }

        #region Helpers
        private bool IsLastBlock (byte currentPage, byte currentBlock)
        {
            // True when 128 × page + block is the image's final block index, for example 312 = 128
            // × 2 + 56 for 313 blocks.
            return _totalBlocks - 1 == TotalBlocksPerPage * currentPage + currentBlock;
        }

        private void ReportCurrentProgress (FirmwareUpdateMessageType messageType, int currentPage, int currentBlock)
        {
            // A one-based block count, so the first block of page 0 reports 1 of _totalBlocks.
            var currentProgress = TotalBlocksPerPage * currentPage + currentBlock + 1;
            SendFirmwareUpdateMessage (messageType, _totalBlocks, currentProgress, 0);
        }

        private void SendFirmwareUpdateErrorMessage ()
        {
            // Errors go out on UpdateFinishedEvent with TransmissionError.Error, so subscribers
            // tell the outcomes apart by the error field.
            var packageTransmissionEventArgs = new PackageTransmissionEventArgs (TransmissionError.Error);

            var eve = _eventAggregator.GetEvent<UpdateFinishedEvent> ();
            eve.Publish (packageTransmissionEventArgs);
        }

        private void SendFirmwareUpdateMessage (FirmwareUpdateMessageType messageType, int dataSize, int totalDataTransmited, int dataTransmited)
        {
            // Values are cast to uint; every call in this class passes 0 as the last argument.
            var packageTransmissionEventArgs = new PackageTransmissionEventArgs (TransmissionError.NoError, (uint)dataSize, (uint)totalDataTransmited, (uint)dataTransmited);
            SendFirmwareUpdateMessage (messageType, packageTransmissionEventArgs);
        }

        private void SendFirmwareUpdateMessage (FirmwareUpdateMessageType messageType, PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            switch (messageType)
            {
                case FirmwareUpdateMessageType.ProgressTick:
                    _eventAggregator.GetEvent<ProgressTickEvent> ().Publish (packageTransmissionEventArgs);
                    break;
                case FirmwareUpdateMessageType.UpdateStarted:
                    _eventAggregator.GetEvent<UpdateStartedEvent> ().Publish (packageTransmissionEventArgs);
                    break;
                case FirmwareUpdateMessageType.UpdateFinished:
                    _eventAggregator.GetEvent<UpdateFinishedEvent> ().Publish (packageTransmissionEventArgs);
                    break;
                default:
                    // Unknown message types throw.
                    throw new ArgumentOutOfRangeException (nameof (messageType), messageType, null);
            }
        }

        private static IEnumerable<byte> GetFirmwareChunk (IEnumerable<byte> bytes, byte chunkIndex, int chunkSize)
        {
            // Skipping past the end yields an empty sequence, so an out-of-range index gives no
            // bytes; a null source returns null.
            return bytes?.Skip (chunkSize * chunkIndex).Take (chunkSize);
        }

        private IEnumerable<byte> GetFirmwarePageBlockPayload (byte pageIndex, byte blockIndex)
        {
            // The payload for page p, block b is bytes 2048p + 16b through 15 bytes further,
            // prefixed by b. Page 1 block 3 covers bytes 2096–2111, and a short final block gives
            // a shorter payload.
            var pageSlice = GetFirmwareChunk (_firmwareBytes, pageIndex, PageSize);
            var blockSlice = GetFirmwareChunk (pageSlice, blockIndex, BlockSize);

            return new[] { blockIndex }.Concat (blockSlice);
        }

        private static bool IsVersionToBeOverridden (Version version)
        {
            // Inclusive range 2.2.0–2.2.4 on three-part versions; IsUpdateAllowed lets ordinary
            // users reinstall over these.
            return version >= new Version (2, 2, 0) && version <= new Version (2, 2, 4);
        }
        #endregion

        #region Version

        public Version NewVersion
        {
            get
            {
                var firmwareDescription = GetRightFirmwareDescription ();

                // Falls back to 0.0.0 when no description matches the active controller.
                if (firmwareDescription == null)
                    return new Version (0, 0, 0);

                return firmwareDescription.Version;
            }
        }

        private FirmwareDescription GetRightFirmwareDescription ()
        {
            // The first description for the active controller's type, or null when none matches.
            return FirmwareDescriptionList.FirstOrDefault (d => d.ControllerType == ActiveController.Type);
        }

        public void SetFirmwareFile (string filePath)
        {
            // Replaces every loaded description with a single one for this file, so lookups for
            // other controller types then find nothing. The version is fixed rather than read from
            // the file, and it ends up in the header's FirmwareVersion.
            var fileName = Path.GetFileName (filePath);
            var firmwarePath = Path.GetDirectoryName (filePath);
            FirmwareDescriptionList.Clear ();
            FirmwareDescriptionList.Add (new FirmwareDescription ()
            {
                ControllerType = DetectControllerType (fileName),
                FileName = fileName,
                MinHardwareVersion = new Version (0, 0, 0),
                Version = new Version (11, 11, 11),
                FirmwareFolder = firmwarePath
            });
        }

        private static ControllerType DetectControllerType (string firmwareFileName)
        {
            // Case-insensitive substring match, checked in order; a name matching none gives
            // Unknown.
            var lower = firmwareFileName.ToLower ();
            if (lower.Contains ("esmd"))
                return ControllerType.Dali;

            if (lower.Contains ("esms"))
                return ControllerType.Switch;

            if (lower.Contains ("dalibt"))
                return ControllerType.DaliBt;

            if (lower.Contains ("daliecobt"))
                return ControllerType.DaliEcoBt;

            return ControllerType.Unknown;
        }
        #endregion

        private async Task<StatusPackage> GetStatusAsync ()
        {
            // Builds a new status package on each call and reads it with GetAsync(false).
            var statusPackage = ActiveController.ParameterFactory.CreateStatusPackageParameter ();
            await statusPackage.GetAsync (false);

            return statusPackage;
        }

        #region Fw Description

        private void LoadFirmwareDescriptions ()
        {
            // Loads only while the list is unset.
            if (FirmwareDescriptionList == null)
            {
                // The resource name is built from the AppResources namespace, and its content
                // comes through the localization service.
                var firmwareDescriptionInfoResource = $"{typeof (AppResources).Namespace}.ControllerFirmware.info.json";
                var content = ResourceUtils.GetLocalizedResourceContent (_localizationService, firmwareDescriptionInfoResource);
                var firmwareDescriptorFile = JsonConvert.DeserializeObject<List<FirmwareDescription>> (content);

                FirmwareDescriptionList = firmwareDescriptorFile;

                // Remove revision
                foreach (var description in FirmwareDescriptionList)
                {
                    description.MinHardwareVersion = RemoveRevision (description.MinHardwareVersion);
                    description.Version = RemoveRevision (description.Version);
                }
            }
        }

        private static Version RemoveRevision (Version version)
        {
            return new Version (version.Major, version.Minor, version.Build);
        }
        #endregion
    }
}
