/*
 * Uploads firmware images to the active BLE controller and reports which bundled firmware is
 * newest for a controller type. The constructor loads the firmware list from a localized JSON
 * resource and subscribes to connection, firmware-notification and app-offline messages. An upload
 * path is chosen from the controller's capability flags. The legacy path sends the whole file as
 * one long transfer. The other paths load the bytes, write a file info package (resuming from
 * pages the controller already holds when its stored info matches), then loop over pages and
 * blocks. Each loop waits on TaskCompletionSource fields that OnFirmwareNotification completes
 * when notifications arrive. A linked CancellationTokenSource, shared by all these methods, marks
 * an upload as running and stops the loops; progress and results go out through the Prism event
 * aggregator.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Plugin.Connectivity;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Services
{
    /// <summary>
    /// Upload state lives in fields shared by the upload loops and the notification handlers.
    /// Starting a new upload therefore replaces FwDataToUpload and cancels whatever token source
    /// was active before.
    /// </summary>
    public class FirmwareUpdateService : IFirmwareUpdateService
    {
        /// <summary>
        /// Reads the manager's current controller on every access, so a controller switch during an
        /// upload changes which controller later calls reach.
        /// </summary>
        private IBleController ActiveController => _controllerManager.ActiveController;

        private readonly IBleControllerManager _controllerManager;
        private readonly ILocalNotificationService _localNotifications;
        private readonly IUserService _userService;
        private readonly IFileLoaderService _fileLoaderService;
        private readonly ILocalizationService _localizationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Linked to the caller's token in RegisterCancellationToken. While it is non-null and not
        /// cancelled, IsUpdating is true. The legacy path and EndCurrentUpload dispose it and set
        /// it to null. The page loops dispose it after they exit but keep the reference, so
        /// IsUpdating then reads false through the cancelled flag.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        //Uploading
        private TaskCompletionSource<bool> _blockSendTaskCompletionSource;
        /// <summary>
        /// Created before each page verdict wait in the fast and high-speed loops. OnPageOk and
        /// OnPageError complete it, both with true, so the waiting loop decides what to do from the
        /// page state rather than from this result.
        /// </summary>
        private TaskCompletionSource<bool> _pageOkTaskCompletionSource;

        //remote Data
        private FileInfoPackage _remoteInfoPackage;
        /// <summary>
        /// Like the plain info package above it, this caches the parameter object between reads.
        /// TryCancelCurrentUpload drops both caches, so the next read builds them again from the
        /// then-active controller.
        /// </summary>
        private FileInfoExtendedPackage _remoteInfoExtendedPackage;

        /// <summary>
        /// Holds the page/block cursor, page states and firmware bytes for the current upload. Each
        /// LoadDataForUpdateAsync call replaces it with a fresh instance.
        /// </summary>
        public FirmwareDataToUpload FwDataToUpload { get; set; }
        /// <summary>
        /// Filled once from the bundled resource in the constructor. Every firmware lookup filters
        /// this list.
        /// </summary>
        public IList<FirmwareDescription> AvailableFirmwareList { get; private set; }




        /// <summary>
        /// An upload counts as running only while a token source exists and has not been cancelled.
        /// OnAppGoOffline relies on this to keep the link open during an upload.
        /// </summary>
        public bool IsUpdating => _cancellationTokenSource != null &&
            !_cancellationTokenSource.IsCancellationRequested;

        /// <summary>
        /// The dependencies are assigned first because the calls below use them. For example,
        /// LoadAvailableFirmwareList needs _localizationService to read the resource.
        /// </summary>
        public FirmwareUpdateService(IBleControllerManager controllerManager, ILocalNotificationService localNotifications,
            IUserService userService, IFileLoaderService fileLoaderService,
            ILocalizationService localizationService, IEventAggregator eventAggregator)
        {
            _controllerManager = controllerManager;
            _localNotifications = localNotifications;
            _userService = userService;
            _fileLoaderService = fileLoaderService;
            _localizationService = localizationService;
            _eventAggregator = eventAggregator;

            // Gives the notification handlers and progress reporting an object to read before any
            // upload has been loaded.
            FwDataToUpload = new FirmwareDataToUpload();

            LoadAvailableFirmwareList(Constants.ResourceFirmware);
            UpdateAvailableFirmwareList();

            // Connection changes can cancel an upload. Firmware notifications drive the page and
            // block completion sources the upload loops wait on.
            eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Subscribe(OnActiveControllerConnectionChanged);
            eventAggregator.GetEvent<FirmwareUpdateEvent>().Subscribe(OnFirmwareNotification);

            // This instance is registered as the subscriber for the app-offline message raised by
            // PlatformFormsApp.
            MessagingCenter.Subscribe<PlatformFormsApp>(this, "AppGoOfflineMessage", OnAppGoOffline);
        }

        /// <summary>
        /// Ignores every parameter outside the firmware updater topic. Inside it, the property id
        /// selects a handler; version error notifications and any other ids are dropped.
        /// </summary>
        private void OnFirmwareNotification(PcsParameter parameter)
        {
            if (parameter.ParameterMetaData.TopicId != TopicIds.FirmwareUpdater)
            {
                return;
            }

            switch ((FirmwarePropertyIds)parameter.ParameterMetaData.PropertyId)
            {
                case FirmwarePropertyIds.OnBlockOk:
                    OnBlockOk();
                    break;
                case FirmwarePropertyIds.OnBlockError:
                    OnBlockError();
                    break;
                case FirmwarePropertyIds.OnPageOk:
                    OnPageOk(parameter);
                    break;
                case FirmwarePropertyIds.OnPageError:
                    OnPageError(parameter);
                    break;
                case FirmwarePropertyIds.VersionErrorNotification:
                    break;
            }
        }

        /// <summary>
        /// The behaviour depends on the controller's high-speed flag. CheckTypeUpdate picks the
        /// high-speed paths only when that flag is set, and the fast path only when it is not. So
        /// in high-speed mode this acknowledges the page the loop is waiting on, while in fast mode
        /// it also moves the cursor on.
        /// </summary>
        private void OnPageOk(PcsParameter parameter)
        {
            if (ActiveController.IsUpdateHiSpeedSupported)
            {
                // Only an echo of the page currently being sent counts; acknowledgements for other
                // pages leave the wait pending. Empty data reads as page 0 through FirstOrDefault.
                if (FwDataToUpload.PageIndex == parameter.Data.FirstOrDefault())
                {
                    FwDataToUpload.Pages[FwDataToUpload.PageIndex].Stop(true, true);
                    _pageOkTaskCompletionSource.TrySetResult(true);
                }
            }
            else
            {
                FwDataToUpload.Pages[FwDataToUpload.PageIndex].Stop(true, true);
                // The next page is the acknowledged page plus one. For example, data[0] = 4 with
                // TotalPages = 5 gives 5 >= 5, which ends the upload. With TotalPages = 10 the
                // cursor moves to page 5, block 0. The byte cast wraps 255 + 1 to 0.
                byte currentPage = (byte)(parameter.Data.FirstOrDefault() + 1);
                if (currentPage >= FwDataToUpload.TotalPages)
                {
                    _pageOkTaskCompletionSource.TrySetResult(true);
                    FwDataToUpload.UploadState = FirmwareDataToUpload.UploadStates.EndUpload;

                }
                else
                {
                    FwDataToUpload.SetCurrentPageBlock(currentPage, 0);

                    _pageOkTaskCompletionSource.TrySetResult(true);
                }
            }
        }

        /// <summary>
        /// Data[0] carries the failing page index. A mismatch leaves the wait untouched. A match
        /// marks the page as errored using the SubArray(1, 16) slice and releases the wait with
        /// true. The next loop pass then sees the Error state and restarts that page.
        /// </summary>
        private void OnPageError(PcsParameter parameter)
        {
            if (FwDataToUpload.PageIndex == parameter.Data[0])
            {
                FwDataToUpload.Pages[FwDataToUpload.PageIndex].SetPageDataError(parameter.Data.SubArray(1, 16));
                _pageOkTaskCompletionSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// Lets FwDataToUpload advance its block state before releasing the fast-speed loop. The
        /// loop then reads the updated cursor for the next payload.
        /// </summary>
        private void OnBlockOk()
        {
            FwDataToUpload.BlockWritten();
            _blockSendTaskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// The false result is not inspected by the loop. What gets sent next follows from the
        /// state BlockError leaves in FwDataToUpload.
        /// </summary>
        private void OnBlockError()
        {
            FwDataToUpload.BlockError();
            _blockSendTaskCompletionSource.TrySetResult(false);
        }

        private void OnActiveControllerConnectionChanged(
            ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            var state = controllerConnectionStateMessage.ControllerState;

            // Going offline cancels the running upload. Cancellation also clears the cached remote
            // packages, so a reconnect reads them again.
            if (state == ControllerState.Offline || state == ControllerState.Offline)
            {
                TryCancelCurrentUpload();
            }
        }

        /// <summary>
        /// The app-offline message disconnects the controller for background use only when no
        /// upload is running, so an upload in progress keeps its link. The disconnect call is not
        /// awaited.
        /// </summary>
        private void OnAppGoOffline(PlatformFormsApp app)
        {

            if (_controllerManager.ActiveController != null && !IsUpdating)
            {
                _controllerManager.DisconnectControllerForBackGroundAsync(_controllerManager.ActiveController);
            }
        }

        /// <summary>
        /// Requires an online controller, app support for upgrades, and bundled firmware for that
        /// controller type. After that, the any-version flag allows the update outright; otherwise
        /// the bundled version must be newer. Example: bundled 2.1.0 against controller "2.0.5"
        /// gives true, and bundled 2.0.5 against the same controller gives false.
        /// </summary>
        public bool IsUpdateAllowed()
        {
            // The null-conditional makes a missing controller fail this check instead of throwing.
            if (ActiveController?.State == ControllerState.Online)
            {
                if (ActiveController?.IsFwUpgradeSupportedByApp == true)
                {

                    FirmwareDescription firmwareDescription = this.GetLastestFirmwareDescription(ActiveController.Type, FirmwareTypes.Controller);
                    if (firmwareDescription == null)
                    {
                        return false;
                    }


                    if (ActiveController.IsAppSupportedFwUpgradeAnyVersion)
                    {
                        return true;
                    }

                    if (ActiveController.IsAppSupportedFwUpgrade)
                    {
                        // The Version constructor parses the controller's version string and
                        // throws on a string it cannot parse.
                        Version currentFirmwareVersion = new Version(ActiveController.ControllerInfo.FwVersion);
                        if (firmwareDescription.Version > currentFirmwareVersion)
                        {
                            return true;
                        }

                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Selects which bundled image a lookup returns and, for the extended info package, which
        /// device id it targets.
        /// </summary>
        public enum FirmwareTypes
        {
            Controller = 0,
            BtModule = 1
        }

        /// <summary>
        /// The flags are tested from the most capable path down, and the first one set wins.
        /// Example: a controller reporting both the high-speed and fast flags gets HiSpeed. A
        /// controller with no flags gets None, and no upload starts.
        /// </summary>
        private TypesUpdate CheckTypeUpdate()
        {
            if (ActiveController.IsUpdateHiSpeedWithFwTypeSupported)
            {
                return TypesUpdate.HiSpeedWithFwType;
            }

            if (ActiveController.IsUpdateHiSpeedSupported)
            {
                return TypesUpdate.HiSpeed;
            }

            if (ActiveController.IsUpdateFastSpeedSupported)
            {
                return TypesUpdate.FastWithResume;
            }

            if (ActiveController.IsUpdateSlowSpeedSupported)
            {
                return TypesUpdate.FastWithoutResume;
            }

            return TypesUpdate.None;
        }

        /// <summary>
        /// Returns the chosen upload task without awaiting it. With None it returns a completed
        /// task, and no start message is published. A given fwDescription replaces the latest
        /// bundled image in every path except the legacy one, which always uses the latest
        /// controller image.
        /// </summary>
        public Task BeginOrResumeFirmwareTransferAsync(CancellationToken cancellationToken,
            FirmwareTypes fwType = FirmwareTypes.Controller, FirmwareDescription fwDescription = null)
        {
            switch (CheckTypeUpdate())
            {
                case TypesUpdate.FastWithoutResume:
                    return LegacyUploadAsync(cancellationToken);
                case TypesUpdate.FastWithResume:
                    return UploadFwFastSpeedAsync(cancellationToken, fwDescription);
                case TypesUpdate.HiSpeed:
                    return UploadFwHiSpeedAsync(cancellationToken, fwDescription);
                case TypesUpdate.HiSpeedWithFwType:
                    return UploadFwHiSpeedWithFwTypeAsync(fwType, cancellationToken, fwDescription);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Uses the same dispatch as BeginOrResumeFirmwareTransferAsync but never passes a
        /// description, so each path uploads the latest bundled image.
        /// </summary>
        public async Task StartFirmwareTransferAsync(CancellationToken cancellationToken, FirmwareTypes fwType = FirmwareTypes.Controller)
        {
            switch (CheckTypeUpdate())
            {
                case TypesUpdate.FastWithoutResume:
                    await LegacyUploadAsync(cancellationToken);
                    break;
                case TypesUpdate.FastWithResume:
                    await UploadFwFastSpeedAsync(cancellationToken);
                    break;
                case TypesUpdate.HiSpeed:
                    await UploadFwHiSpeedAsync(cancellationToken);
                    break;
                case TypesUpdate.HiSpeedWithFwType:
                    await UploadFwHiSpeedWithFwTypeAsync(fwType, cancellationToken);
                    break;
            }
        }

        /// <summary>
        /// Sends the whole image as one long-characteristic transfer, with progress coming from the
        /// per-package callback. It then waits one second and asks the controller to verify and
        /// apply. Loading here runs under FastWithoutResume, which never matches the resume
        /// condition, so it always writes a new info package starting at page 0.
        /// </summary>
        public async Task LegacyUploadAsync(CancellationToken cancellationToken)
        {
            // Published before loading. A load that throws is followed by an error finish event,
            // but a missing firmware description ends without any finish event.
            SendFirmwareUpdateStartMessage();
            if (await LoadDataForUpdateAsync(cancellationToken))
            {
                try
                {
                    // Uses the linked token, so cancellation by the caller or by
                    // TryCancelCurrentUpload (for example on disconnect) stops the transfer.
                    await SendFirmwareDataAsync(FwDataToUpload.FirmwareBytes, _cancellationTokenSource.Token);
                    await Task.Delay(1000);
                    await FinalizeFirmwareUploadAsync();
                }
                finally
                {
                    // Runs even if the transfer or finalize throws. Setting the source to null
                    // makes IsUpdating false for the app-offline handler.
                    _cancellationTokenSource?.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Sends one block at a time and waits for the controller's block notification before the
        /// next. Page verdicts are awaited only at the block positions tested below. After the last
        /// block it finalizes and cancels its own token, which ends the loop.
        /// </summary>
        private async Task UploadFwFastSpeedAsync(CancellationToken cancellationToken, FirmwareDescription fwDescription = null)
        {
            SendFirmwareUpdateStartMessage();

            if (await LoadDataForUpdateAsync(cancellationToken, fwDescription))
            {
                var dataPackageParameter = ActiveController.ParameterFactory.CreateParameter<byte[]>(
                   FirmwarePropertyIds.DataPackage, new byte[0]);

                // Milliseconds allowed for each block or page notification wait.
                int NotificationTimeout = 5000;
                FwDataToUpload.Start();

                // The loop stops once the source is cancelled or has been set to null; the ?? true
                // turns a null source into a stop.
                while (!(_cancellationTokenSource?.IsCancellationRequested ?? true))
                {
                    try
                    {
                        // A page still untouched, or one marked as errored by a page error
                        // notification, is restarted before its blocks are sent.
                        if (FwDataToUpload.Pages[FwDataToUpload.PageIndex].State == PageData.PageStates.NotUploaded || FwDataToUpload.Pages[FwDataToUpload.PageIndex].State == PageData.PageStates.Error)
                        {
                            FwDataToUpload.Pages[FwDataToUpload.PageIndex].Start();
                        }

                        if (FwDataToUpload.Pages[FwDataToUpload.PageIndex].HasBlocksToUpload && !FwDataToUpload.IsLastBlockToUpload)
                        {
                            // The payload is the block index byte followed by that block's chunk
                            // of the original image.
                            var blockPayload = GetOrigFirmwarePageBlockPayload(FwDataToUpload.PageIndex, FwDataToUpload.BlockIndex).ToArray();
                            // The completion source is created before the write so that a
                            // notification arriving immediately after it completes this instance,
                            // not an older one.
                            _blockSendTaskCompletionSource = new TaskCompletionSource<bool>();
                            await dataPackageParameter.SetAsyncWithoutResponse(blockPayload);
                            await _blockSendTaskCompletionSource.Task.WithTimeout(NotificationTimeout);

                            // Publishes progress on every eighth block index, except at the exact
                            // position the upload started or resumed from, which
                            // LoadDataForUpdateAsync already reported. Example: resuming at page
                            // 3, block 0 skips that first block and reports at blocks 8, 16 and so
                            // on.
                            if ((FwDataToUpload.PageIndex != FwDataToUpload.PageStartIndex ||
                                  FwDataToUpload.CurrentBlockIndex != FwDataToUpload.BlockStartIndex) &&
                                 FwDataToUpload.CurrentBlockIndex % 8 == 0)
                            {
                                ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                            }
                        }
                        else
                        {
                            _pageOkTaskCompletionSource = new TaskCompletionSource<bool>();
                            ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                            // The page verdict is awaited only when CurrentBlockIndex equals 128 -
                            // 1 or the last block has been reached. OnPageOk, taking its
                            // non-high-speed branch here, moves the cursor to the next page or
                            // marks the end.
                            if (FwDataToUpload.CurrentBlockIndex == 128 - 1 || FwDataToUpload.IsLastBlockToUpload)
                            {
                                var result = await _pageOkTaskCompletionSource.Task.WithTimeout(NotificationTimeout);

                                if (FwDataToUpload.IsLastBlockToUpload)
                                {
                                    Logger.Current.Debug("--------------------------------------------FwDataToUpload.IsLastBlockToUpload ");
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                    await FinalizeFirmwareUploadAsync();
                                    // Cancelling the token it polls is how this loop ends after a
                                    // successful finalize.
                                    this.TryCancelCurrentUpload();
                                }
                            }
                        }

                    }
                    catch (TaskCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        // Exceptions other than cancellation (for example from a failed write) are
                        // logged and tracked. The loop then retries from the unchanged cursor.
                        Logger.Current.Error("[FW Update] Exception while sending block. Retrying...");
                        Track.TrackError(e, GetType().Name, nameof(UploadFwFastSpeedAsync));
                    }
                }

                // Disposes but keeps the reference, so a later TryCancelCurrentUpload may call
                // Cancel on a disposed source.
                _cancellationTokenSource?.Dispose();

            }

        }

        /// <summary>
        /// Streams every block of a page without per-block acknowledgements. It then announces the
        /// page number and waits up to three seconds for the controller's page verdict. An uploaded
        /// page moves the cursor on; an errored page is resent from the start.
        /// </summary>
        private async Task UploadFwHiSpeedAsync(CancellationToken cancellationToken, FirmwareDescription fwDescription = null)
        {
            SendFirmwareUpdateStartMessage();

            if (await LoadDataForUpdateAsync(cancellationToken, fwDescription))
            {
                var dataPackageParameter =
                    ActiveController.ParameterFactory.CreateParameter<byte[]>(
                        FirmwarePropertyIds.DataPackage, new byte[0]);
                // A fixed pause, in milliseconds, after each unacknowledged block write: 1 on
                // Android and 10 on other platforms.
                var waitTimeBetweenTransmissionBlocks = Device.RuntimePlatform == Device.Android ? 1 : 10;
                FwDataToUpload.Start();
                ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                while (!(_cancellationTokenSource?.IsCancellationRequested ?? true))
                {
                    try
                    {
                        if (FwDataToUpload.Pages[FwDataToUpload.PageIndex].State == PageData.PageStates.NotUploaded || FwDataToUpload.Pages[FwDataToUpload.PageIndex].State == PageData.PageStates.Error)
                        {
                            FwDataToUpload.Pages[FwDataToUpload.PageIndex].Start();
                        }
                        // No block notification is awaited here, so the block is counted as
                        // written locally right after the pause.
                        if (FwDataToUpload.Pages[FwDataToUpload.PageIndex].HasBlocksToUpload)
                        {
                            var blockPayload = GetFirmwarePageBlockPayload(FwDataToUpload.PageIndex, FwDataToUpload.BlockIndex).ToArray();

                            await dataPackageParameter.SetAsyncWithoutResponse(blockPayload);
                            await Task.Delay(waitTimeBetweenTransmissionBlocks);
                            FwDataToUpload.BlockWritten();
                        }
                        else
                        {
                            // Created before the page package is written so that the page
                            // notification cannot arrive before a source exists to complete.
                            _pageOkTaskCompletionSource = new TaskCompletionSource<bool>();
                            //send page number
                            var pagePackage = new byte[17];
                            pagePackage[0] = 0x80;
                            pagePackage[1] = FwDataToUpload.PageIndex;
                            await dataPackageParameter.SetAsync(pagePackage);
                            if (await _pageOkTaskCompletionSource.Task.WithTimeout(3000))
                            {
                                // The page state at this point comes from OnPageOk or OnPageError.
                                // Error and NotUploaded fall through to the next pass, where the
                                // state check restarts the page and its blocks are sent again.
                                switch (FwDataToUpload.Pages[FwDataToUpload.PageIndex].State)
                                {
                                    case PageData.PageStates.Error:
                                        break;
                                    case PageData.PageStates.NotUploaded:
                                        break;
                                    case PageData.PageStates.Uploaded:

                                        ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                                        // Example: with TotalPages = 10, an uploaded page 9 gives
                                        // 10 >= 10 and finalizes. Page 8 instead moves the cursor
                                        // to page 9, block 0.
                                        if (((FwDataToUpload.PageIndex + 1) >= FwDataToUpload.TotalPages))
                                        {
                                            FwDataToUpload.UploadState = FirmwareDataToUpload.UploadStates.EndUpload;
                                            await Task.Delay(1000);
                                            await FinalizeFirmwareUploadAsync();
                                            FwDataToUpload.Stop();
                                            // Cancelling its own token ends the loop once finalize
                                            // has run.
                                            this.TryCancelCurrentUpload();
                                        }
                                        else
                                        {
                                            FwDataToUpload.SetCurrentPageBlock((byte)(FwDataToUpload.PageIndex + 1), 0);
                                        }

                                        break;
                                    default:
                                        break;
                                }

                            }
                            else
                            {
                                // No page verdict within the wait. The page is stopped with false
                                // so that the next pass picks it up again.
                                FwDataToUpload.Pages[FwDataToUpload.PageIndex].Stop(false, true);
                            }
                        }

                    }
                    catch (TaskCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        // The error state is recorded, but the loop keeps running and retries from
                        // the current cursor. Only cancellation stops it.
                        FwDataToUpload.UploadState = FirmwareDataToUpload.UploadStates.Error;
                        Logger.Current.Error("[FW Update] Exception while sending block. Retrying...");
                        Track.TrackError(e, GetType().Name, nameof(UploadFwHiSpeedAsync));
                    }
                }

                // As in the fast path, the disposed source keeps its reference, and IsUpdating
                // reads false through its cancelled flag.
                _cancellationTokenSource?.Dispose();

            }

        }

        /// <summary>
        /// Follows the high-speed loop step for step but loads through the extended info package.
        /// That package carries a device id derived from the firmware type, and the same id is
        /// passed to PerformUpdate at finalize.
        /// </summary>
        private async Task UploadFwHiSpeedWithFwTypeAsync(FirmwareTypes fwType, CancellationToken cancellationToken, FirmwareDescription fwDescription = null)
        {
            SendFirmwareUpdateStartMessage();

            // This overload resolves the image by fwType and matches on device id when deciding
            // whether to resume.
            if (await LoadDataForUpdateAsync(fwType, cancellationToken, fwDescription))
            {
                var dataPackageParameter =
                    ActiveController.ParameterFactory.CreateParameter<byte[]>(
                        FirmwarePropertyIds.DataPackage, new byte[0]);
                var waitTimeBetweenTransmissionBlocks = Device.RuntimePlatform == Device.Android ? 1 : 10;
                FwDataToUpload.Start();
                ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                while (!(_cancellationTokenSource?.IsCancellationRequested ?? true))
                {
                    try
                    {
                        if (FwDataToUpload.Pages[FwDataToUpload.PageIndex].State == PageData.PageStates.NotUploaded || FwDataToUpload.Pages[FwDataToUpload.PageIndex].State == PageData.PageStates.Error)
                        {
                            FwDataToUpload.Pages[FwDataToUpload.PageIndex].Start();
                        }
                        if (FwDataToUpload.Pages[FwDataToUpload.PageIndex].HasBlocksToUpload)
                        {
                            var blockPayload = GetFirmwarePageBlockPayload(FwDataToUpload.PageIndex, FwDataToUpload.BlockIndex).ToArray();

                            await dataPackageParameter.SetAsyncWithoutResponse(blockPayload);
                            await Task.Delay(waitTimeBetweenTransmissionBlocks);
                            FwDataToUpload.BlockWritten();
                        }
                        else
                        {
                            _pageOkTaskCompletionSource = new TaskCompletionSource<bool>();

                            var pagePackage = new byte[17];
                            pagePackage[0] = 0x80;
                            pagePackage[1] = FwDataToUpload.PageIndex;
                            await dataPackageParameter.SetAsync(pagePackage);
                            if (await _pageOkTaskCompletionSource.Task.WithTimeout(3000))
                            {
                                switch (FwDataToUpload.Pages[FwDataToUpload.PageIndex].State)
                                {
                                    case PageData.PageStates.Error:
                                        break;
                                    case PageData.PageStates.NotUploaded:
                                        break;
                                    case PageData.PageStates.Uploaded:

                                        ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                                        if (((FwDataToUpload.PageIndex + 1) >= FwDataToUpload.TotalPages))
                                        {
                                            FwDataToUpload.UploadState = FirmwareDataToUpload.UploadStates.EndUpload;
                                            await Task.Delay(1000);
                                            // The device id saved during loading tells the
                                            // controller which target to update.
                                            await FinalizeFirmwareUploadAsync(FwDataToUpload.DeviceId);
                                            FwDataToUpload.Stop();
                                            this.TryCancelCurrentUpload();
                                        }
                                        else
                                        {
                                            FwDataToUpload.SetCurrentPageBlock((byte)(FwDataToUpload.PageIndex + 1), 0);
                                        }

                                        break;
                                    default:
                                        break;
                                }

                            }
                            else
                            {
                                FwDataToUpload.Pages[FwDataToUpload.PageIndex].Stop(false, true);
                            }
                        }

                    }
                    catch (TaskCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        FwDataToUpload.UploadState = FirmwareDataToUpload.UploadStates.Error;
                        Logger.Current.Error("[FW Update] Exception while sending block. Retrying...");
                        Track.TrackError(e, GetType().Name, nameof(UploadFwHiSpeedWithFwTypeAsync));
                    }
                }

                _cancellationTokenSource?.Dispose();

            }

        }

        /// <summary>
        /// Prepares an upload under the non-extended info package and returns whether the loop may
        /// run. The order matters. The old source is cancelled before the new one is registered,
        /// because cancelling afterwards would cancel the new token. Cancelling also drops the
        /// cached remote package, so the read below is fresh.
        /// </summary>
        private async Task<bool> LoadDataForUpdateAsync(CancellationToken cancellationToken, FirmwareDescription fwDescription = null)
        {
            try
            {
                FwDataToUpload = new FirmwareDataToUpload();
                TryCancelCurrentUpload();
                RegisterCancellationToken(cancellationToken);
                FirmwareDescription firmwareDescription;
                if (fwDescription == null)
                {
                    firmwareDescription = this.GetLastestFirmwareDescription(ActiveController.Type, FirmwareTypes.Controller);
                }
                else
                {
                    firmwareDescription = fwDescription;
                }
               
                if (firmwareDescription == null)
                {
                    EndCurrentUpload();
                    return false;
                }
                
                // The bytes are assigned before the resume check and before CreateFileInfoPackage,
                // because both then read size, CRC and TotalPages from FwDataToUpload.
                FwDataToUpload.FirmwareBytes = _fileLoaderService.GetFileAsBytes(firmwareDescription.FirmwareFolder, firmwareDescription.FileName);
                var remoteInfoPackage = await GetRemoteInfoPackageAsync(true);
                var newInfoPackage = CreateFileInfoPackage(firmwareDescription);
                var type = CheckTypeUpdate();
                // Resumes only for FastWithResume or HiSpeed, only when version, size and CRC all
                // match, and only when written pages lie strictly between 0 and TotalPages.
                // Example: WrittenPages 4 of 10 with matching data starts at page 4. WrittenPages
                // 0 or 10, or any mismatch, starts over from page 0.
                if ((type == TypesUpdate.FastWithResume || type == TypesUpdate.HiSpeed)
                    && remoteInfoPackage.FirmwareVersion == newInfoPackage.FirmwareVersion
                    && remoteInfoPackage.FileSize == newInfoPackage.FileSize
                    && remoteInfoPackage.FileCrc16 == newInfoPackage.FileCrc16
                    && remoteInfoPackage.WrittenPages > 0
                    && remoteInfoPackage.WrittenPages < FwDataToUpload.TotalPages)
                {
                    // Writes the controller's own package back to it before resuming from its
                    // written-page count.
                    await remoteInfoPackage.SetAsync(cancellationToken);
                    FwDataToUpload.StartPageBlock(remoteInfoPackage.WrittenPages, 0);
                }
                else
                {
                    await newInfoPackage.SetAsync(cancellationToken);
                    FwDataToUpload.StartPageBlock(0, 0);
                }
                // Publishes the starting position, so a resumed upload shows its progress before
                // any block is sent.
                ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                return true;
            }
            catch (Exception e)
            {
                // Any failure in loading publishes an error finish event. EndCurrentUpload then
                // nulls the source so IsUpdating turns false.
                SendFirmwareUpdateErrorMessage();

                Track.TrackError(e, GetType().Name, nameof(LoadDataForUpdateAsync));
                EndCurrentUpload();
                return false;
            }
        }

        /// <summary>
        /// Matches the overload above but works with the extended info package. It also requires
        /// the device ids to match before resuming, and it allows HiSpeedWithFwType to resume.
        /// </summary>
        private async Task<bool> LoadDataForUpdateAsync(FirmwareTypes fwType, CancellationToken cancellationToken, FirmwareDescription fwDescription = null)
        {
            try
            {
                FwDataToUpload = new FirmwareDataToUpload();
                TryCancelCurrentUpload();
                RegisterCancellationToken(cancellationToken);
                FirmwareDescription firmwareDescription;
                if (fwDescription == null)
                {
                    firmwareDescription = GetLastestFirmwareDescription(ActiveController.Type, fwType);
                }
                else
                {
                    firmwareDescription = fwDescription;

                }
                
                if (firmwareDescription == null)
                {
                    EndCurrentUpload();
                    return false;
                }

                FwDataToUpload.FirmwareBytes = _fileLoaderService.GetFileAsBytes(firmwareDescription.FirmwareFolder, firmwareDescription.FileName);
                var remoteInfoPackage = await GetRemoteInfoExtendedPackageAsync(true);
                var newInfoPackage = CreateFileInfoExtendedPackage(firmwareDescription);
                // Saved so that FinalizeFirmwareUploadAsync can target the same device id the info
                // package announced.
                FwDataToUpload.DeviceId = newInfoPackage.DeviceId;
                var type = CheckTypeUpdate();
                if ((type == TypesUpdate.FastWithResume || type == TypesUpdate.HiSpeed || type == TypesUpdate.HiSpeedWithFwType)
                    && remoteInfoPackage.DeviceId == newInfoPackage.DeviceId
                    && remoteInfoPackage.FirmwareVersion == newInfoPackage.FirmwareVersion
                    && remoteInfoPackage.FileSize == newInfoPackage.FileSize
                    && remoteInfoPackage.FileCrc16 == newInfoPackage.FileCrc16
                    && remoteInfoPackage.WrittenPages > 0
                    && remoteInfoPackage.WrittenPages < FwDataToUpload.TotalPages)
                {
                    await remoteInfoPackage.SetAsync(cancellationToken);
                    FwDataToUpload.StartPageBlock(remoteInfoPackage.WrittenPages, 0);
                }
                else
                {
                    await newInfoPackage.SetAsync(cancellationToken);
                    FwDataToUpload.StartPageBlock(0, 0);
                }
                ReportCurrentProgress(FirmwareUpdateMessageType.ProgressTick);
                return true;
            }
            catch (Exception e)
            {
                SendFirmwareUpdateErrorMessage();

                Track.TrackError(e, GetType().Name, nameof(LoadDataForUpdateAsync));
                EndCurrentUpload();
                return false;
            }
        }

        /// <summary>
        /// Cancel throws ObjectDisposedException on a source the upload loops have already
        /// disposed, and that exception is swallowed here. Clearing both cached remote packages in
        /// finally makes the next read build fresh parameter objects.
        /// </summary>
        private void TryCancelCurrentUpload()
        {
            try
            {
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception)
            {

                //DO nothing
            }
            finally
            {
                _remoteInfoPackage = null;
                _remoteInfoExtendedPackage = null;
            }
        }

        /// <summary>
        /// Reports 0.0.0 when no controller image is bundled for the active controller's type.
        /// </summary>
        public Version NewVersion
        {
            get
            {
                var firmwareDescription = this.GetLastestFirmwareDescription(ActiveController.Type, FirmwareTypes.Controller);

                return firmwareDescription == null ? new Version(0, 0, 0) : firmwareDescription.Version;
            }
        }


        /// <summary>
        /// Unlike TryCancelCurrentUpload, this also disposes the source and sets it to null, so
        /// IsUpdating is false afterwards.
        /// </summary>
        private void EndCurrentUpload()
        {
            TryCancelCurrentUpload();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }

        /// <summary>
        /// The linked source cancels when the caller's token does or when Cancel is called locally.
        /// Any earlier source reference is overwritten.
        /// </summary>
        private void RegisterCancellationToken(CancellationToken cancellationToken)
        {
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        }

        /// <summary>
        /// Reads a fresh status from the controller. A valid CRC for the sent file publishes the
        /// finished event and then writes PerformUpdate with deviceId. The non-extended paths leave
        /// deviceId at 0. When the app is suspended, a local notification reports the result.
        /// </summary>
        private async Task FinalizeFirmwareUploadAsync(byte deviceId = 0)
        {
            Logger.Current.Debug("-------------------------------------------- FinalizeFirmwareUploadAsync");

            var status = await GetStatusAsync(true);
            if (status.IsSentFileCrcValid)
            {
                Logger.Current.Debug("-------------------------------------------- FinalizeFirmwareUploadAsync   Ok");

                var performUpdate = ActiveController.ParameterFactory.CreateParameter<int>(FirmwarePropertyIds.PerformUpdate);
                performUpdate.Value = deviceId;
                // The total size is sent as both data size and amount transmitted, which marks the
                // transfer as complete.
                SendFirmwareUpdateMessage(FirmwareUpdateMessageType.UpdateFinished,
                    (int)FwDataToUpload.FirmwareTotalSize, (int)FwDataToUpload.FirmwareTotalSize, 0);
                await performUpdate.SetAsync();

                if (Syrovio.AppState == AppState.Suspended)
                {
                    _localNotifications.Show(AppResources.FirmWareUpdate, AppResources.FirmwareUpdateSuccessful, 1);
                }
            }
            else
            {
                Logger.Current.Debug("-------------------------------------------- FinalizeFirmwareUploadAsync  Not Ok");
                SendFirmwareUpdateErrorMessage();
                if (Syrovio.AppState == AppState.Suspended)
                {
                    _localNotifications.Show(AppResources.FirmWareUpdate, AppResources.FirmwareUpdateError, 1);
                }
            }
        }

        /// <summary>
        /// With forceUpdate true the package is read from the controller rather than reused.
        /// </summary>
        private async Task<StatusPackage> GetStatusAsync(bool forceUpdate = false)
        {
            var statusPackage = ActiveController.ParameterFactory.CreateStatusPackageParameter();
            await statusPackage.GetAsync(forceUpdate);
            return statusPackage;
        }

        /// <summary>
        /// Every path returns 0. An offline controller or a legacy-only controller returns before
        /// any read. Otherwise the remote info package is read, which refreshes its cache.
        /// Exceptions, including one from a missing active controller, are tracked and also give 0.
        /// </summary>
        public async Task<float> CheckFirmwareUpdateStatusAsync(bool forceUpdate = false)
        {
            try
            {
                if (ActiveController.State == ControllerState.Offline)
                {
                    return 0;
                }
                if (CheckTypeUpdate() == TypesUpdate.FastWithoutResume)
                {
                    return 0.0f;
                }
                var remoteInfoPackage = await this.GetRemoteInfoPackageAsync(forceUpdate);
                var firmwareDescription = this.GetLastestFirmwareDescription(ActiveController.Type, FirmwareTypes.Controller);

                if ((firmwareDescription == null) || (remoteInfoPackage == null))
                {
                    return 0;
                }

                return 0.0f;
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, "CheckFirmwareUpdateStatusAsync");
                return 0.0f;
            }
        }

        private async Task SendFirmwareDataAsync(byte[] bytes, CancellationToken cancellationToken)
        {
            // The long-package parameter raises the callback for each package sent, and that
            // callback drives the legacy path's progress events.
            var firmwareDataPackage = ActiveController.ParameterFactory
                        .CreateFileDataPackageParameter(bytes, ParameterHandlerOnLongCharacteristicPackageSent);
            await firmwareDataPackage.SetAsync(cancellationToken);

        }

        /// <summary>
        /// Passes the transport's own transmission arguments straight through as a progress tick.
        /// </summary>
        private void ParameterHandlerOnLongCharacteristicPackageSent(object sender, PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            SendFirmwareUpdateMessage(FirmwareUpdateMessageType.ProgressTick, packageTransmissionEventArgs);
        }

        /// <summary>
        /// Maps each internal message kind to one of the published Prism events.
        /// </summary>
        private enum FirmwareUpdateMessageType
        {
            ProgressTick,
            UpdateStarted,
            UpdateFinished
        }

     
        /// <summary>
        /// Publishes TotalBlocks as data size and TotalBytesUploaded as the transmitted total. Any
        /// exception while reading FwDataToUpload is written to the console, so a reporting failure
        /// cannot break the upload loops.
        /// </summary>
        private void ReportCurrentProgress(FirmwareUpdateMessageType messageType)
        {
            try
            {
                SendFirmwareUpdateMessage(messageType, (int)FwDataToUpload.TotalBlocks, (int)FwDataToUpload.TotalBytesUploaded, 0);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Publishes a start event with no sizes; progress values follow in later ticks.
        /// </summary>
        private void SendFirmwareUpdateStartMessage()
        {
            var e = new PackageTransmissionEventArgs(TransmissionError.NoError);
            _eventAggregator.GetEvent<UpdateStartedEvent>().Publish(e);
        }

        private void SendFirmwareUpdateMessage(FirmwareUpdateMessageType messageType, int dataSize, int totalDataTransmited, int dataTransmited)
        {
            try
            {
                PackageTransmissionEventArgs e = new PackageTransmissionEventArgs(TransmissionError.NoError, (uint)dataSize, (uint)totalDataTransmited, (uint)dataTransmited);
                SendFirmwareUpdateMessage(messageType, e);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Errors go out on the same finished event as success, told apart only by the
        /// TransmissionError value in the arguments.
        /// </summary>
        private void SendFirmwareUpdateErrorMessage()
        {
            var e = new PackageTransmissionEventArgs(TransmissionError.Error);
            _eventAggregator.GetEvent<UpdateFinishedEvent>().Publish(e);
        }

        /// <summary>
        /// An unmapped message kind throws inside the try and is only written to the console.
        /// </summary>
        private void SendFirmwareUpdateMessage(FirmwareUpdateMessageType messageType, PackageTransmissionEventArgs packageTransmissionEventArgs)
        {
            try
            {
                switch (messageType)
                {
                    case FirmwareUpdateMessageType.UpdateStarted:
                        _eventAggregator.GetEvent<UpdateStartedEvent>().Publish(packageTransmissionEventArgs);
                        break;
                    case FirmwareUpdateMessageType.ProgressTick:
                        _eventAggregator.GetEvent<ProgressTickEvent>().Publish(packageTransmissionEventArgs);
                        break;
                    case FirmwareUpdateMessageType.UpdateFinished:
                        _eventAggregator.GetEvent<UpdateFinishedEvent>().Publish(packageTransmissionEventArgs);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(messageType), messageType, null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Puts the block index byte in front of the block's chunk. Example: block 5 gives [5,
        /// chunk bytes...]. The high-speed loops send this payload.
        /// </summary>
        private IEnumerable<byte> GetFirmwarePageBlockPayload(byte pageIndex, byte blockIndex)
        {
            return new byte[] { blockIndex }.Concat(FwDataToUpload.GetFirmwarePageBlockChunk(pageIndex, blockIndex));
        }

        /// <summary>
        /// Same layout as above but uses the original-image chunk, which the fast-speed loop sends.
        /// </summary>
        private IEnumerable<byte> GetOrigFirmwarePageBlockPayload(byte pageIndex, byte blockIndex)
        {
            return new byte[] { blockIndex }.Concat(FwDataToUpload.GetOrigFirmwarePageBlockChunk(pageIndex, blockIndex));
        }

        /// <summary>
        /// Builds the parameter object once and reuses it, refreshing it from the controller
        /// through GetAsync. The cache lasts until TryCancelCurrentUpload clears it.
        /// </summary>
        private async Task<FileInfoPackage> GetRemoteInfoPackageAsync(bool forceUpdate = false)
        {
            _remoteInfoPackage = _remoteInfoPackage ?? ActiveController.ParameterFactory.CreateFileInfoPackageParameter();
            await _remoteInfoPackage.GetAsync(forceUpdate);
            return _remoteInfoPackage;
        }

        private async Task<FileInfoExtendedPackage> GetRemoteInfoExtendedPackageAsync(bool forceUpdate = false)
        {
            _remoteInfoExtendedPackage = _remoteInfoExtendedPackage ?? ActiveController.ParameterFactory.CreateFileInfoExtendedPackageParameter();
            await _remoteInfoExtendedPackage.GetAsync(forceUpdate);
            return _remoteInfoExtendedPackage;
        }

        private FileInfoPackage CreateFileInfoPackage(FirmwareDescription fwDescription)
        {
            // Describes the new image from FwDataToUpload (size, CRC, page count) and the
            // description's version. It takes the device id from the active controller's type and
            // always enables notification flow control.
            FileInfoPackage package = ActiveController.ParameterFactory.CreateFileInfoPackageParameter();

            package.FileSize = FwDataToUpload.FirmwareSize;
            package.FileCrc16 = FwDataToUpload.FirmwareCrc16;
            package.FirmwareVersion = fwDescription.Version;
            package.AllowAnyVersion = ActiveController.IsAppSupportedFwUpgradeAnyVersion;
            package.UseNotificationsFlowControl = true;
            package.SetDeviceID(ActiveController.Type);
            package.TotalPages = (byte)FwDataToUpload.TotalPages;

            return package;
        }

        private FileInfoExtendedPackage CreateFileInfoExtendedPackage(FirmwareDescription fwDescription)
        {
            // Differs from the plain package in that the device id comes from the description's
            // controller and firmware types, and it carries the description's starting memory
            // address.
            FileInfoExtendedPackage package = ActiveController.ParameterFactory.CreateFileInfoExtendedPackageParameter();

            package.FileSize = FwDataToUpload.FirmwareSize;
            package.FileCrc16 = FwDataToUpload.FirmwareCrc16;
            package.FirmwareVersion = fwDescription.Version;
            package.AllowAnyVersion = ActiveController.IsAppSupportedFwUpgradeAnyVersion;
            package.UseNotificationsFlowControl = true;
            package.SetDeviceIdFromType(fwDescription.ControllerType, fwDescription.FirmwareType);
            package.TotalPages = (byte)FwDataToUpload.TotalPages;
            package.StartingAddressOfMemory = fwDescription.StartingAddressOfMemory;
            return package;
        }

        /**
         * Fw Generic type for controller;
         * **/
        public List<FirmwareDescription> GetAllFirmwareDescription(ControllerTypes ctrlType, FirmwareTypes fwType = FirmwareTypes.Controller)
        {
            try
            {
                // Matches both the controller type and the firmware type, and returns an empty
                // list when nothing matches. A null firmware list makes Where throw; the exception
                // is written to the console and rethrown.
                var firmwareDescriptions = AvailableFirmwareList.Where(x => x.ControllerType == (ctrlType) && x.FirmwareType == (fwType)).ToList();

                return firmwareDescriptions;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

        }

        /// <summary>
        /// Picks the highest version among matching descriptions, taking the first in list order
        /// when several share it.
        /// </summary>
        public FirmwareDescription GetLastestFirmwareDescription(ControllerTypes ctrlType, FirmwareTypes fwType = FirmwareTypes.Controller)
        {
            try
            {
                var avFirmwareDescription = GetAllFirmwareDescription(ctrlType, fwType);

                if (avFirmwareDescription != null)
                {
                    // Max over an empty list of Version references returns null, so FirstOrDefault
                    // finds nothing and the method returns null.
                    var maxVersion = avFirmwareDescription.Max(x => x.Version);
                    var firmwareDescription = avFirmwareDescription.FirstOrDefault(x => x.Version == maxVersion);

                    return firmwareDescription;
                }

                return null;
             
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Throws when there is no active controller, because Type is read from it directly.
        /// </summary>
        public Version GetLastFwAvailableForActiveController()
        {
            return GetLastFwAvailableForController(this.ActiveController.Type);
        }

        public Version GetLastFwAvailableForController(ControllerTypes controllerType)
        {
            var firmwareDescription = GetLastestFirmwareDescription(controllerType, FirmwareTypes.Controller);

            // Falls back to 0.0.0 so that callers always get a comparable version.
            return firmwareDescription == null ? new Version(0, 0, 0) : firmwareDescription.Version;
        }

        /// <summary>
        /// Loads the list only once. The resource text, chosen through the localization service, is
        /// deserialized with Newtonsoft.Json as a JSON array of firmware descriptions.
        /// </summary>
        private void LoadAvailableFirmwareList(string resourceFileName)
        {
            if (AvailableFirmwareList == null)
            {
                var resourceContent = ResourceUtils.GetLocalizedResourceContent(_localizationService, resourceFileName);
                var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FirmwareDescription>>(resourceContent);
                AvailableFirmwareList = list;
            }
        }

        private void UpdateAvailableFirmwareList()
        {
        }

        private Version RemoveRevision(Version version)
        {
            return new Version(version.Major, version.Minor, version.Build);
        }

        /// <summary>
        /// CheckTypeUpdate returns one of these from the controller's capability flags, and both
        /// transfer entry points dispatch on it.
        /// </summary>
        private enum TypesUpdate
        {
            None,
            FastWithoutResume,
            FastWithResume,
            HiSpeed,
            HiSpeedWithFwType
        }
    }
}
