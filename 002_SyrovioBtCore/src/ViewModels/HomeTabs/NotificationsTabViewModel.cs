/*
 * Maintains the sorted list of notifications for the active controller. LoadNotificationsAsync
 * rebuilds the list from scratch on start, on each appearance, on connection-state changes and on
 * user-profile changes. It pulls in controller errors, a firmware-update offer, PIR test mode,
 * missing light sensors, RTC states and presentation mode. Event handlers then add or remove
 * single entries as errors, configuration parameters, light-sensor data or presentation mode
 * change. Every entry passes through AddNotification, which orders the list by NotificationType
 * value and rejects duplicates. HasNotifications and NotificationCounter are computed from the
 * list, so each path that changes it raises both itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.Troubleshooting.DaliShortcut;
using Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    [Permission(AppType.Control)]
    public class NotificationsTabViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Entries are added only through AddNotification, so the order follows the numeric
        /// NotificationType values; other code only clears it or removes from it.
        /// </summary>
        public IList<NotificationViewModel> Notifications { get; } = new ObservableCollectionEx<NotificationViewModel>();

        /// <summary>
        /// Cached instances let later updates find and remove the same object. The Remove methods
        /// reset these fields to null, but a list Clear keeps them, which is why the Add methods
        /// check Contains before re-adding.
        /// </summary>
        private NotificationViewModel _testModeNotificationViewModel;
        private NotificationViewModel _noLightSensorModeNotificationViewModel;

        private readonly IValueConverter _notificationTypeToImageConverter;
        private readonly IControllerErrorService _controllerErrorService;
        private readonly IFirmwareUpdateService _firmwareUpdaterService;
        private readonly IAppInfo _appInfo;

        public NotificationsTabViewModel()
        {
            Title = AppResources.Notifications;
            _firmwareUpdaterService = ServiceUtils.GetService<IFirmwareUpdateService>();
            _controllerErrorService = ServiceUtils.GetService<IControllerErrorService>();
            _appInfo = ServiceUtils.GetService<IAppInfo>();

            _notificationTypeToImageConverter = new NotificationTypeToImageConverter();

            EventAggregator.Subscribe<ConfigurationParameterChangedEvent, PcsParameter>(OnConfigurationParameterChanged);
            EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>(OnPresentationModeChanged);
            EventAggregator.Subscribe<ErrorOccurredEvent, ErrorIndex>(OnErrorOccurred);
            EventAggregator.Subscribe<ErrorRemovedEvent, ErrorIndex>(OnErrorRemoved);
            // A profile change rebuilds the whole list instead of patching single entries.
            EventAggregator.Subscribe<UserProfileChangedEvent>(async () => await LoadNotificationsAsync());
        }

        /// <summary>
        /// Returns null rather than "0" when the list is empty, so bindings get no text; four
        /// entries give "4".
        /// </summary>
        public string NotificationCounter => Notifications.Count > 0 ? Notifications.Count.ToString() : null;

        /// <summary>
        /// Only the extended configuration topic with property 0 triggers a re-read of the PIR
        /// test-mode state; all other parameter changes are ignored here.
        /// </summary>
        private async void OnConfigurationParameterChanged(PcsParameter parameter)
        {
            var parameterMetaData = parameter.ParameterMetaData;

            if (parameterMetaData.TopicId == TopicIds.ConfigurationParameterExtended &&
                parameterMetaData.PropertyId == 0)
            {
                await UpdatePirTestModeNotificationAsync();
            }
        }

        /// <summary>
        /// Both light-sensor change callbacks re-evaluate the no-light-sensor entry after the base
        /// class has handled the parameter.
        /// </summary>
        public override async void OnNumberOfLightSensorsChanged(PcsParameter obj)
        {
            base.OnNumberOfLightSensorsChanged(obj);
            await UpdateNoLightSensorAsync();
        }

        public override async void OnLightSensorPresentChanged(PcsParameter obj)
        {
            base.OnLightSensorPresentChanged(obj);
            await UpdateNoLightSensorAsync();
        }

        private void OnPresentationModeChanged(PresentationModeChangedMessage message)
        {
            var isPresentationModeActive = message.IsPresentationModeActive;
            UpdateNotificationForPresentationMode(isPresentationModeActive);
        }

        /// <summary>
        /// Adds at most one presentation-mode entry, a limit AddNotification also enforces, or
        /// removes the first one found. The entry's resolve callback asks the user before stopping
        /// presentation mode.
        /// </summary>
        private void UpdateNotificationForPresentationMode(bool shouldAddNotification)
        {
            if (shouldAddNotification)
            {
                var presentationModeNotification = Notifications.Any(notification =>
                    notification.Type == NotificationType.PresentationMode);
                if (presentationModeNotification)
                    return;

                var notification = new NotificationViewModel(RemoveAction, StopPresentationMode)
                {
                    Type = NotificationType.PresentationMode,
                    Name = AppResources.NotificationPresentationModeTitle,
                    Description = AppResources.NotificationPresentationModeMessage,
                    ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.PresentationMode),
                };
                AddNotification(notification);
            }
            else
            {
                var notification = Notifications.FirstOrDefault(notificationViewModel =>
                    notificationViewModel.Type == NotificationType.PresentationMode);
                if (notification != null)
                    Notifications.Remove(notification);
            }
            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        /// <summary>
        /// Reads SwitchOffDelayTime from the controller with GetAsync(false). The test-mode entry
        /// is shown when the second tuple item equals 32767 and removed for any other value. When
        /// offline, the entry is removed without a read. A failed read is only tracked as a warning
        /// and leaves the list unchanged.
        /// </summary>
        private async Task UpdatePirTestModeNotificationAsync()
        {
            if (IsCurrentControllerOnline)
            {
                try
                {
                    var timeResult = await ActiveController.Configuration.ConfigParameters.SwitchOffDelayTime.GetAsync(false);
                    if (timeResult.Item2 == 32767)
                    {
                        AddPirTestModeNotification();
                    }
                    else
                    {
                        RemovePirTestModeNotification();
                    }
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(UpdatePirTestModeNotificationAsync));
                }
            }
            else
            {
                RemovePirTestModeNotification();
            }
            await RaisePropertyChanged(nameof(HasNotifications));
            await RaisePropertyChanged(nameof(NotificationCounter));
        }

        /// <summary>
        /// Only the admin app on an online controller can show the no-light-sensor entry; in every
        /// other case it is removed. HasLightSensor decides, and an exception from it is tracked
        /// and leaves the entry as it was.
        /// </summary>
        private async Task UpdateNoLightSensorAsync()
        {
            if (IsCurrentControllerOnline && Syrovio.IsAdminApp)
            {
                try
                {
                    if (HasLightSensor)
                    {
                        RemoveNoLightSensorNotification();
                    }
                    else
                    {
                        AddNoLightSensorNotification();
                    }
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(UpdateNoLightSensorAsync));
                }
            }
            else
            {
                RemoveNoLightSensorNotification();
            }
            await RaisePropertyChanged(nameof(HasNotifications));
            await RaisePropertyChanged(nameof(NotificationCounter));
        }

        private void AddPirTestModeNotification()
        {
            if (_testModeNotificationViewModel == null)
            {
                _testModeNotificationViewModel = new NotificationViewModel(RemoveAction, StopPirTestModeAsync)
                {
                    Type = NotificationType.PirTestMode,
                    Name = AppResources.ControllerInTestMode,
                    Description = AppResources.ControllerInTestModeDescription,
                    ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.PirTestMode),
                };
            }

            if (!Notifications.Contains(_testModeNotificationViewModel))
                AddNotification(_testModeNotificationViewModel);
        }

        private void RemovePirTestModeNotification()
        {
            if (_testModeNotificationViewModel == null)
                return;
            Notifications.Remove(_testModeNotificationViewModel);
            // Clearing the cache makes the next AddPirTestModeNotification build a fresh entry.
            _testModeNotificationViewModel = null;
        }

        private void AddNoLightSensorNotification()
        {
            if (_noLightSensorModeNotificationViewModel == null)
            {
                // Created with null callbacks, so both commands of this entry do nothing.
                _noLightSensorModeNotificationViewModel = new NotificationViewModel(null, null)
                {
                    Type = NotificationType.NoLightSensorsAvailable,
                    Name = AppResources.NoLightSensorsAvailable,
                    Description = AppResources.NoLightSensorsAvailableDescription,
                    ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.NoLightSensorsAvailable),
                };
            }

            if (!Notifications.Contains(_noLightSensorModeNotificationViewModel))
                AddNotification(_noLightSensorModeNotificationViewModel);
        }

        private void RemoveNoLightSensorNotification()
        {
            if (_noLightSensorModeNotificationViewModel == null)
                return;
            Notifications.Remove(_noLightSensorModeNotificationViewModel);
            _noLightSensorModeNotificationViewModel = null;
        }

        /// <summary>
        /// Re-reads the delay time afterwards even when stopping failed, so the entry follows the
        /// controller's actual state rather than the request.
        /// </summary>
        private async void StopPirTestModeAsync(NotificationViewModel obj)
        {
            try
            {
                await ActiveController.StopPirTestAsync();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(StopPirTestModeAsync));
            }
            await UpdatePirTestModeNotificationAsync();
        }

        private void OnErrorOccurred(ErrorIndex error)
        {
            AddErrorInList(error);
        }

        /// <summary>
        /// Maps each supported ErrorIndex to the resolve action its entry will run. AddNotification
        /// deduplicates per error, so a repeated ErrorOccurredEvent does not add a second row.
        /// </summary>
        private void AddErrorInList(ErrorIndex error)
        {
            switch (error)
            {
                case ErrorIndex.DaliShortCut:
                    AddDeviceErrorNotification(error, ResolveDaliUartShortcutAction);
                    break;

                case ErrorIndex.DisturbedDaliLine:
                    AddDeviceErrorNotification(error, ResolveDaliUartNoiseAction);
                    break;

                case ErrorIndex.ErrorNoDaliDeviceDetected:
                    AddDeviceErrorNotification(error, ResolveDaliUartNoDeviceAction);
                    break;
                case ErrorIndex.DaliUartLampFailure:
                    AddDeviceErrorNotification(error, ResolveDaliUartLampFailureAction);
                    break;

                default:
                    // An unmapped error throws before the property notifications are raised.
                    // LoadErrors catches this per error, but OnErrorOccurred has no catch of its
                    // own.
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }

            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        /// <summary>
        /// Name and description come from the error converters. The ErrorIndex is stored on the
        /// entry because OnErrorRemoved and the duplicate check in AddNotification both match on
        /// it.
        /// </summary>
        private void AddDeviceErrorNotification(ErrorIndex error, Action<NotificationViewModel> action)
        {
            var name = ErrorToStringConverter.GetErrorNameAsStrings(error);
            var description = ErrorToErrorDescriptionConverter.GetErrorDescription(error);
            var imageSource = ConvertNotificationTypeToImageName(NotificationType.ControllerError);

            var notification = new NotificationViewModel(RemoveAction, action)
            {
                Description = description,
                Name = name,
                ItemIconSource = imageSource,
                Type = NotificationType.ControllerError,
                ErrorIndex = error
            };

            AddNotification(notification);
        }

        /// <summary>
        /// Removes only the first ControllerError entry with this index. The break also stops the
        /// foreach from continuing over a collection it has just modified.
        /// </summary>
        private void OnErrorRemoved(ErrorIndex error)
        {
            foreach (var notification in Notifications)
            {
                if (notification.Type == NotificationType.ControllerError &&
                    notification.ErrorIndex == error)
                {
                    Notifications.Remove(notification);
                    break;
                }
            }
            RaisePropertyChanged(nameof(HasNotifications));
            RaisePropertyChanged(nameof(NotificationCounter));
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            await LoadNotificationsAsync();
        }

        public override async void Start()
        {
            base.Start();
            await LoadNotificationsAsync();
        }

        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            await LoadNotificationsAsync();
        }

        /// <summary>
        /// Runs in a fixed order: clear, controller errors, firmware offer, PIR test mode, light
        /// sensors, RTC (only when the controller reports RTC support) and presentation mode (only
        /// when online or in demo mode). Order across types does not depend on this sequence,
        /// because AddNotification sorts by type.
        /// </summary>
        private async Task LoadNotificationsAsync()
        {
            try
            {
                Notifications.Clear();

                LoadErrors();

                await LoadNewFirmwareNotificationAsync();

                await UpdatePirTestModeNotificationAsync();
                await UpdateNoLightSensorAsync();

                if (ActiveController?.IsRtcSupported == true)
                    UpdateRtcNotificationAsync();

                if (IsCurrentControllerOnline || IsCurrentDeviceInDemoMode)
                {
                    var isPresentationModeActive = ActiveController?.IsPresentationModeActive == true;
                    UpdateNotificationForPresentationMode(isPresentationModeActive);
                }
            }
            catch (Exception e)
            {
                // An exception that escapes a step, including one rethrown by
                // UpdateRtcNotificationAsync, stops the rebuild, keeps the entries already added
                // and shows an error dialog.
                Logger.Current.Exception(nameof(LoadNotificationsAsync), e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingNotifications);
            }

            // Raised on both success and failure, so bindings see the final count.
            await RaisePropertyChanged(nameof(HasNotifications));
            await RaisePropertyChanged(nameof(NotificationCounter));
        }

     

        /// <summary>
        /// Checks three independent RTC states and may add up to three entries, one per type. Both
        /// the unconfigured and the out-of-sync entries resolve through
        /// ResolveRtcIsUnconfiguredAction.
        /// </summary>
        private void UpdateRtcNotificationAsync()
        {
            try
            {
                if (ActiveController?.RtcManager.LocalTime.IsInHardwareFault == true)
                {
                    AddNotification(new NotificationViewModel(RemoveAction, ResolveRtcIsInHardwareFaultAction)
                    {
                        Name = AppResources.RtcIsInHardwareFault,
                        Description = AppResources.RtcIsInHardwareFaultDescription,
                        ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.RtcError),
                        Type = NotificationType.RtcError
                    });
                }

                if (ActiveController?.RtcManager.LocalTime.IsUnconfigured == true)
                {
                    AddNotification(new NotificationViewModel(RemoveAction, ResolveRtcIsUnconfiguredAction)
                    {
                        Name = AppResources.RtcIsUnconfigured,
                        Description = AppResources.RtcIsUnconfiguredDescription,
                        ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.RtcUnconfigured),
                        Type = NotificationType.RtcUnconfigured,
                    });
                }

                if (ActiveController?.RtcManager.IsUnSynchronized == true)
                {
                    AddNotification(new NotificationViewModel(RemoveAction, ResolveRtcIsUnconfiguredAction)
                    {
                        Name = AppResources.RtcOutOfSync,
                        Description = AppResources.RtcOutOfSyncDesc,
                        ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.RtcOutOfSync),
                        Type = NotificationType.RtcOutOfSync,
                    });
                }
            }
            catch (Exception e)
            {
                // Writes the exception to the console and rethrows it, so LoadNotificationsAsync
                // reports the failure through its error dialog.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Runs only for an online controller whose update service allows updates. A progress value
        /// below 0.1 offers a fresh update; any other value adds a resume entry that auto-starts
        /// the update. For example, 0.05 gives the new-firmware text, while 37.5 gives the paused
        /// text with "37.50" in cultures that use two decimal digits. The version shows three
        /// components, such as 2.4.1. Failures are tracked as errors and add no entry.
        /// </summary>
        private async Task LoadNewFirmwareNotificationAsync()
        {
            if (!IsCurrentControllerOnline)
                return;

            if (_firmwareUpdaterService.IsUpdateAllowed())
            {
                try
                {
                    string name;
                    string description;
                    Action<NotificationViewModel> action;

                    var progress = await _firmwareUpdaterService.CheckFirmwareUpdateStatusAsync(true);
                    if (progress < 0.1f)
                    {
                        name = AppResources.NewFirmWareAvailable;
                        description = string.Format(AppResources.NewFirmWareAvailableDescription,
                            _firmwareUpdaterService.NewVersion.ToString(3));
                        action = ResolveNewFirmwareAction;
                    }
                    else
                    {
                        name = AppResources.ResumeFwUpdate;
                        description = string.Format(AppResources.FirmWareUpdateVersionPausedAt,
                            _firmwareUpdaterService.NewVersion.ToString(3), progress.ToString("F"));
                        action = ResolveNewFirmwareActionWithAutoStart;
                    }
                  
                    AddNotification(new NotificationViewModel(RemoveAction, action)
                    {
                        Name = name,
                        Description = description,
                        ItemIconSource = ConvertNotificationTypeToImageName(NotificationType.FirmwareUpdate),
                        Type = NotificationType.FirmwareUpdate
                    });
                }
                catch (Exception e)
                {
                    Track.TrackError(e, GetType().Name, nameof(LoadNewFirmwareNotificationAsync));
                }

            }

        }

        /// <summary>
        /// Uses two levels of catch. The inner one skips a single error that AddErrorInList
        /// rejects, such as an unmapped ErrorIndex. The outer one covers failures while reading the
        /// Errors collection itself.
        /// </summary>
        private void LoadErrors()
        {
            try
            {
                foreach (var error in _controllerErrorService.Errors)
                {
                    try
                    {
                        AddErrorInList(error);
                    }
                    catch (Exception ex)
                    {
                        Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(LoadErrors));
                    }
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(LoadErrors));
            }
        }

        /// <summary>
        /// Finds the insertion index first: the loop stops at the first entry whose type value is
        /// greater, so entries of equal type keep their arrival order. With existing type values 1,
        /// 3, 3, 5 and a new type 3, i becomes 3 and the entry lands before the 5. An empty list
        /// gives index 0.
        /// </summary>
        private void AddNotification(NotificationViewModel notificationViewModel)
        {
            var i = 0;
            for (; i < Notifications.Count; i++)
            {
                if ((int) Notifications[i].Type <= (int) notificationViewModel.Type)
                    continue;
                break;
            }

            // Controller errors may appear several times, once per ErrorIndex. Every other type is
            // allowed once, so repeated loads or events never add a second RTC, firmware or
            // presentation entry.
            if (notificationViewModel.Type == NotificationType.ControllerError)
            {
                var alreadyPresent = Notifications.Any(notification =>
                    notification.Type == NotificationType.ControllerError &&
                    notification.ErrorIndex == notificationViewModel.ErrorIndex);
                if (alreadyPresent)
                    return;
            }
            else
            {
                var alreadyPresent = Notifications.Any(notification =>
                    notification.Type == notificationViewModel.Type);

                if (alreadyPresent)
                    return;
            }

            Notifications.Insert(i, notificationViewModel);
        }

        public bool HasNotifications => Notifications.Count > 0;

        private void ResolveDaliUartLampFailureAction(NotificationViewModel obj)
        {

        }
        /// <summary>
        /// Navigates to the troubleshooting screen only when the app type is Control; otherwise the
        /// tap has no effect.
        /// </summary>
        private async void ResolveDaliUartShortcutAction(NotificationViewModel obj)
        {
            if (_appInfo.AppType == AppType.Control)
            {
                await this.ShowViewModel<DaliShortcutTroubleshootingViewModel>();
            }
        }

        private void ResolveDaliUartNoiseAction(NotificationViewModel obj)
        {
        }

        private async void ResolveDaliUartNoDeviceAction(NotificationViewModel obj)
        {
            if (_appInfo.AppType == AppType.Control)
            {
                await this.ShowViewModel<NoDaliTroubleshootingViewModel>();
            }
        }
      

        private void ResolveRtcIsInHardwareFaultAction(NotificationViewModel obj)
        {

        }

        private async void ResolveRtcIsUnconfiguredAction(NotificationViewModel obj)
        {
            if (_appInfo.AppType == AppType.Control)
            {
                await this.ShowViewModel<ConfigurationPage.ActiveControllerConfigurationViewModel>();
            }
        }

        private async void ResolveNewFirmwareAction(NotificationViewModel obj)
        {
            await ShowModalViewModel<UpdateFirmwareViewModel>();
        }

        /// <summary>
        /// Opens the same screen as ResolveNewFirmwareAction, but sets
        /// ShouldStartUpdateImmediately; the resume firmware entry uses this action.
        /// </summary>
        private async void ResolveNewFirmwareActionWithAutoStart(NotificationViewModel obj)
        {
            await ShowModalViewModel<UpdateFirmwareViewModel>(new UpdateFirmwareViewModel.Parameter {ShouldStartUpdateImmediately  = true});
        }

        /// <summary>
        /// Asks for confirmation first, and on Yes shows a loading indicator while stopping. The
        /// entry is not removed here; it disappears when OnPresentationModeChanged receives an
        /// inactive mode or when the list is reloaded.
        /// </summary>
        private async void StopPresentationMode(NotificationViewModel obj)
        {
            try
            {
                var canStop = await UserDialogs.ConfirmAsync(AppResources.StopPresentationModeMessage, string.Empty,
                    AppResources.Yes, AppResources.No);
                if (canStop)
                {
                    UserDialogs.ShowLoading(AppResources.PleaseWait);
                    await ActiveController.StopPresentationModeAsync();
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(NotificationsTabViewModel), nameof(StopPresentationMode));
            }
            finally
            {
                // Runs on every path, including a declined dialog or a failed stop, so the loading
                // indicator is not left showing.
                UserDialogs.HideLoading();
            }
        }

        private void RemoveAction(NotificationViewModel notificationViewModel)
        {

        }

        /// <summary>
        /// Calls the shared NotificationTypeToImageConverter with null target type, parameter and
        /// culture, and casts its result to the icon name string.
        /// </summary>
        private string ConvertNotificationTypeToImageName(NotificationType notificationType)
        {
            return (string) _notificationTypeToImageConverter.Convert(notificationType, null, null, null);
        }
    }
}
