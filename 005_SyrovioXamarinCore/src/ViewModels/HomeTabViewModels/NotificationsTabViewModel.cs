/*
 * Keeps a sorted list of notification rows for the active controller and rebuilds it on start,
 * resume, connection changes and user profile changes. LoadNotificationsAsync clears the list and
 * refills it from stored controller errors, the firmware update status, the PIR switch-off delay,
 * light sensor presence and presentation mode. Event handlers then add or remove single rows as
 * errors appear or clear and as parameters change. Every insertion goes through AddNotification,
 * which orders rows by notification type and drops duplicates. Each row gets a resolve callback
 * chosen here, such as opening a troubleshooting or firmware page or stopping test or presentation
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.DaliShortcut;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Prism.Events;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    [Permission(AppType.Control)]
    public class NotificationsTabViewModel : ConnectionBaseViewModel
    {
        private readonly IValueConverter _notificationTypeToImageConverter;
        private readonly IControllerErrorService _controllerErrorService;
        private readonly IImprovedFirmwareUpdateService _firmwareUpdaterService;
        private readonly IUserDialogs _userDialogs;
        private readonly IUserService _userService;
        private readonly IAppInfo _appInfo;
        /// <summary>
        /// Cached test-mode row. Notifications.Clear does not reset it, so it can be non-null while
        /// absent from the list; it is set to null only in RemovePirTestModeNotification.
        /// </summary>
        private NotificationViewModel _testModeNotificationViewModel;
        /// <summary>
        /// Cached no-light-sensor row, kept under the same rules as the test-mode row.
        /// </summary>
        private NotificationViewModel _noLightSensorModeNotificationViewModel;

        /// <summary>
        /// AddNotification keeps this sorted by NotificationType. It holds at most one row per
        /// type, except controller errors, which are unique per ErrorIndex.
        /// </summary>
        public IList<NotificationViewModel> Notifications { get; } = new ObservableCollectionEx<NotificationViewModel>();

        /// <summary>
        /// Services come from the Mvx container. A user profile change triggers a full reload,
        /// while the other events patch single rows.
        /// </summary>
        public NotificationsTabViewModel()
        {
            this.Title = AppResources.Notifications;
            this._firmwareUpdaterService = Mvx.Resolve<IImprovedFirmwareUpdateService>();
            this._controllerErrorService = Mvx.Resolve<IControllerErrorService>();
            this._userDialogs = Mvx.Resolve<IUserDialogs>();
            this._userService = Mvx.Resolve<IUserService>();
            this._appInfo = Mvx.Resolve<IAppInfo>();
            this._notificationTypeToImageConverter = new NotificationTypeToImageConverter();

            // ThreadOption.PublisherThread requests that handlers run on the thread that publishes
            // the event, so list changes happen on that thread.
            this.EventAggregator.Subscribe<ConfigurationParameterChangedEvent, PcsParameter>(this.OnConfigurationParameterChanged, ThreadOption.PublisherThread, false);
            this.EventAggregator.Subscribe<PresentationModeChangedEvent, PresentationModeChangedMessage>(this.OnPresentationModeChanged, ThreadOption.PublisherThread, false);
            this.EventAggregator.Subscribe<ErrorOccurredEvent, ErrorIndex>(this.OnErrorOccurred, ThreadOption.PublisherThread, false);
            this.EventAggregator.Subscribe<ErrorRemovedEvent, ErrorIndex>(this.OnErrorRemoved, ThreadOption.PublisherThread, false);
            this.EventAggregator.Subscribe<UserProfileChangedEvent>(async () => await this.LoadNotificationsAsync(), ThreadOption.PublisherThread, false);
        }

        /// <summary>
        /// Returns the count as text, or null instead of "0" when the list is empty.
        /// </summary>
        public string NotificationCounter
        {
            get
            {
                if (this.Notifications.Count > 0)
                {
                    return this.Notifications.Count.ToString();
                }

                return null;
            }
        }

        public bool HasNotifications
        {
            get
            {
                return this.Notifications.Count > 0;
            }
        }

        /// <summary>
        /// This is async void, so the publisher does not wait for the controller read to finish.
        /// </summary>
        private async void OnConfigurationParameterChanged(PcsParameter parameter)
        {
            var metaData = parameter.ParameterMetaData;
            // Only a change to property 0 of the extended configuration topic triggers a fresh
            // read of the switch-off delay; all other parameters are ignored.
            if (metaData.TopicId == TopicIds.ConfigurationParameterExtended && metaData.PropertyId == 0)
            {
                await this.UpdatePirTestModeNotificationAsync();
            }
        }

        /// <summary>
        /// The base handler runs first, then the no-light-sensor row is re-evaluated from
        /// HasLightSensor.
        /// </summary>
        public override async void OnNumberOfLightSensorsChanged(PcsParameter obj)
        {
            base.OnNumberOfLightSensorsChanged(obj);
            await this.UpdateNoLightSensorAsync();
        }

        public override async void OnLightSensorPresentChanged(PcsParameter obj)
        {
            base.OnLightSensorPresentChanged(obj);
            await this.UpdateNoLightSensorAsync();
        }

        private void OnPresentationModeChanged(PresentationModeChangedMessage message)
        {
            this.UpdateNotificationForPresentationMode(message.IsPresentationModeActive);
        }

        /// <summary>
        /// With true, this adds a single presentation mode row whose resolve action offers to stop
        /// presentation mode, and it does nothing if such a row already exists. With false, it
        /// removes that row if present.
        /// </summary>
        private void UpdateNotificationForPresentationMode(bool shouldAddNotification)
        {
            if (shouldAddNotification)
            {
                if (this.Notifications.Any(notification => notification.Type == NotificationType.PresentationMode))
                {
                    return;
                }

                this.AddNotification(new NotificationViewModel(this.RemoveAction, this.StopPresentationMode)
                {
                    Type = NotificationType.PresentationMode,
                    Name = AppResources.NotificationPresentationModeTitle,
                    Description = AppResources.NotificationPresentationModeMessage,
                    ItemIconSource = this.ConvertNotificationTypeToImageName(NotificationType.PresentationMode)
                });
            }
            else
            {
                var presentationNotification = this.Notifications.FirstOrDefault(notification => notification.Type == NotificationType.PresentationMode);
                if (presentationNotification != null)
                {
                    this.Notifications.Remove(presentationNotification);
                }
            }

            // Both properties are computed from Notifications, so they are raised explicitly after
            // every change.
            this.RaisePropertyChanged(nameof(this.HasNotifications));
            this.RaisePropertyChanged(nameof(this.NotificationCounter));
        }

        private async Task UpdatePirTestModeNotificationAsync()
        {
            if (this.IsCurrentControllerOnline)
            {
                try
                {
                    // A switch-off delay equal to 32767 shows the test-mode row, and any other
                    // value removes it. A failed read is only tracked and leaves the list
                    // unchanged.
                    if (await this.ActiveController.Configuration.ConfigParameters.SwitchOffDelayTime.GetAsync(false) == 32767)
                    {
                        this.AddPirTestModeNotification();
                    }
                    else
                    {
                        this.RemovePirTestModeNotification();
                    }
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, "NotificationsTabViewModel", "UpdatePirTestModeNotificationAsync");
                }
            }
            else
            {
                // While the controller is offline the row is removed without reading anything from
                // the controller.
                this.RemovePirTestModeNotification();
            }

            this.RaisePropertyChanged(nameof(this.HasNotifications));
            this.RaisePropertyChanged(nameof(this.NotificationCounter));
        }

        private async Task UpdateNoLightSensorAsync()
        {
            // The no-light-sensor row is shown only in the admin app with an online controller; in
            // every other case it is removed.
            if (this.IsCurrentControllerOnline && Syrovio.IsAdminApp)
            {
                try
                {
                    if (this.HasLightSensor)
                    {
                        this.RemoveNoLightSensorNotification();
                    }
                    else
                    {
                        this.AddNoLightSensorNotification();
                    }
                }
                catch (Exception ex)
                {
                    Track.TrackWarning(ex, "NotificationsTabViewModel", "UpdateNoLightSensorAsync");
                }
            }
            else
            {
                this.RemoveNoLightSensorNotification();
            }

            this.RaisePropertyChanged(nameof(this.HasNotifications));
            this.RaisePropertyChanged(nameof(this.NotificationCounter));
        }

        /// <summary>
        /// The row is created once and then reused. The Contains check re-adds it after
        /// LoadNotificationsAsync has cleared the list while the cached field was kept.
        /// </summary>
        private void AddPirTestModeNotification()
        {
            if (this._testModeNotificationViewModel == null)
            {
                this._testModeNotificationViewModel = new NotificationViewModel(this.RemoveAction, this.StopPirTestModeAsync)
                {
                    Type = NotificationType.PirTestMode,
                    Name = AppResources.ControllerInTestMode,
                    Description = AppResources.ControllerInTestModeDescription,
                    ItemIconSource = this.ConvertNotificationTypeToImageName(NotificationType.PirTestMode)
                };
            }

            if (!this.Notifications.Contains(this._testModeNotificationViewModel))
            {
                this.AddNotification(this._testModeNotificationViewModel);
            }
        }

        /// <summary>
        /// Dropping the cached reference after removal means the next add builds a fresh row.
        /// </summary>
        private void RemovePirTestModeNotification()
        {
            if (this._testModeNotificationViewModel == null)
            {
                return;
            }

            this.Notifications.Remove(this._testModeNotificationViewModel);
            this._testModeNotificationViewModel = null;
        }

        private void AddNoLightSensorNotification()
        {
            if (this._noLightSensorModeNotificationViewModel == null)
            {
                // Built with null callbacks, so both of its commands are no-ops and the row only
                // informs.
                this._noLightSensorModeNotificationViewModel = new NotificationViewModel(null, null)
                {
                    Type = NotificationType.NoLightSensorsAvailable,
                    Name = AppResources.NoLightSensorsAvailable,
                    Description = AppResources.NoLightSensorsAvailableDescription,
                    ItemIconSource = this.ConvertNotificationTypeToImageName(NotificationType.NoLightSensorsAvailable)
                };
            }

            if (!this.Notifications.Contains(this._noLightSensorModeNotificationViewModel))
            {
                this.AddNotification(this._noLightSensorModeNotificationViewModel);
            }
        }

        private void RemoveNoLightSensorNotification()
        {
            if (this._noLightSensorModeNotificationViewModel == null)
            {
                return;
            }

            this.Notifications.Remove(this._noLightSensorModeNotificationViewModel);
            this._noLightSensorModeNotificationViewModel = null;
        }

        /// <summary>
        /// Resolve callback of the test-mode row. The delay is read again even if stopping failed,
        /// so the row follows what the controller reports afterwards.
        /// </summary>
        private async void StopPirTestModeAsync(NotificationViewModel obj)
        {
            try
            {
                await this.ActiveController.StopPirTestAsync();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "NotificationsTabViewModel", "StopPirTestModeAsync");
            }

            await this.UpdatePirTestModeNotificationAsync();
        }

        private void OnErrorOccurred(ErrorIndex error)
        {
            this.AddErrorInList(error);
        }

        /// <summary>
        /// Maps each supported error to its resolve callback. Any other ErrorIndex throws
        /// ArgumentOutOfRangeException, which LoadErrors catches per error but OnErrorOccurred does
        /// not.
        /// </summary>
        private void AddErrorInList(ErrorIndex error)
        {
            switch (error)
            {
                case ErrorIndex.DaliShortCut:
                    this.AddDeviceErrorNotification(error, this.ResolveDaliUartShortcutAction);
                    break;
                case ErrorIndex.DisturbedDaliLine:
                    this.AddDeviceErrorNotification(error, this.ResolveDaliUartNoiseAction);
                    break;
                case ErrorIndex.ErrorNoDaliDeviceDetected:
                    this.AddDeviceErrorNotification(error, this.ResolveDaliUartNoDeviceAction);
                    break;
                case ErrorIndex.DaliUartLampFailure:
                    this.AddDeviceErrorNotification(error, this.ResolveDaliUartLampFailureAction);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }

            this.RaisePropertyChanged(nameof(this.HasNotifications));
            this.RaisePropertyChanged(nameof(this.NotificationCounter));
        }

        /// <summary>
        /// Builds a controller-error row whose name and description are looked up for the error.
        /// AddNotification ignores it if a row for the same ErrorIndex already exists.
        /// </summary>
        private void AddDeviceErrorNotification(ErrorIndex error, Action<NotificationViewModel> action)
        {
            var name = ErrorToStringConverter.GetErrorNameAsStrings(error);
            var description = ErrorToErrorDescriptionConverter.GetErrorDescription(error);
            var iconSource = this.ConvertNotificationTypeToImageName(NotificationType.ControllerError);

            this.AddNotification(new NotificationViewModel(this.RemoveAction, action)
            {
                Description = description,
                Name = name,
                ItemIconSource = iconSource,
                Type = NotificationType.ControllerError,
                ErrorIndex = error
            });
        }

        /// <summary>
        /// Removes only the first controller-error row with a matching ErrorIndex. The loop stops
        /// right after Remove because the collection being enumerated has just changed.
        /// </summary>
        private void OnErrorRemoved(ErrorIndex error)
        {
            foreach (var notification in this.Notifications)
            {
                if (notification.Type == NotificationType.ControllerError && notification.ErrorIndex == error)
                {
                    this.Notifications.Remove(notification);
                    break;
                }
            }

            this.RaisePropertyChanged(nameof(this.HasNotifications));
            this.RaisePropertyChanged(nameof(this.NotificationCounter));
        }

        /// <summary>
        /// Resuming, starting and connection state changes all rebuild the list from scratch after
        /// the base handling.
        /// </summary>
        public override async void Resumed()
        {
            base.Resumed();
            await this.LoadNotificationsAsync();
        }

        public override async void Start()
        {
            base.Start();
            await this.LoadNotificationsAsync();
        }

        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            await this.LoadNotificationsAsync();
        }

        /// <summary>
        /// The list is cleared first, so it reflects only the current state, and the steps run in
        /// sequence inside one try block. An exception that escapes any step skips the remaining
        /// steps, is logged and shows an error dialog. Most steps also catch their own failures.
        /// </summary>
        private async Task LoadNotificationsAsync()
        {
            try
            {
                this.Notifications.Clear();
                this.LoadErrors();
                await this.LoadNewFirmwareNotificationAsync();
                await this.UpdatePirTestModeNotificationAsync();
                await this.UpdateNoLightSensorAsync();
                // Presentation mode is read only when the controller is online or the device is in
                // demo mode; otherwise no presentation row exists after the clear.
                if (this.IsCurrentControllerOnline || this.IsCurrentDeviceInDemoMode)
                {
                    this.UpdateNotificationForPresentationMode(this.ActiveController.IsPresentationModeActive);
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception("LoadNotificationsAsync", e);
                await this.UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingNotifications, 2000);
            }

            this.RaisePropertyChanged(nameof(this.HasNotifications));
            this.RaisePropertyChanged(nameof(this.NotificationCounter));
        }

        /// <summary>
        /// A firmware row is added only when the controller is online and the update service allows
        /// an update. In the user app, the controller must also be of type DaliBt.
        /// </summary>
        private async Task LoadNewFirmwareNotificationAsync()
        {
            if (!this.IsCurrentControllerOnline)
            {
                return;
            }

            if (Syrovio.IsUserApp && this.ActiveController.Type != ControllerType.DaliBt)
            {
                return;
            }

            if (!this._firmwareUpdaterService.IsUpdateAllowed())
            {
                return;
            }

            try
            {
                string name;
                string description;
                Action<NotificationViewModel> resolveAction;

                var progress = await this._firmwareUpdaterService.CheckFirmwareUpdateStatusAsync(true);
                // Progress below 0.1 counts as no update started, so the row offers a fresh
                // update. Otherwise, for example with progress 42.5, the description shows "F"
                // formatting such as 42.50 in a culture with two decimals, and the resolve action
                // asks the update page to start at once.
                if (progress < 0.1f)
                {
                    name = AppResources.NewFirmWareAvailable;
                    description = string.Format(AppResources.NewFirmWareAvailableDescription, this._firmwareUpdaterService.NewVersion.ToString(3));
                    resolveAction = this.ResolveNewFirmwareAction;
                }
                else
                {
                    name = AppResources.ResumeFwUpdate;
                    description = string.Format(AppResources.FirmWareUpdateVersionPausedAt, this._firmwareUpdaterService.NewVersion.ToString(3), progress.ToString("F"));
                    resolveAction = this.ResolveNewFirmwareActionWithAutoStart;
                }

                this.AddNotification(new NotificationViewModel(this.RemoveAction, resolveAction)
                {
                    Name = name,
                    Description = description,
                    ItemIconSource = this.ConvertNotificationTypeToImageName(NotificationType.FirmwareUpdate),
                    Type = NotificationType.FirmwareUpdate
                });
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, this.GetType().Name, "LoadNewFirmwareNotificationAsync");
            }
        }

        /// <summary>
        /// There are two levels of catch. The inner one skips an error that AddErrorInList rejects
        /// and goes on with the rest; the outer one covers failures while enumerating the service's
        /// Errors.
        /// </summary>
        private void LoadErrors()
        {
            try
            {
                foreach (var error in this._controllerErrorService.Errors)
                {
                    try
                    {
                        this.AddErrorInList(error);
                    }
                    catch (Exception ex)
                    {
                        Track.TrackWarning(ex, "NotificationsTabViewModel", "LoadErrors");
                    }
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "NotificationsTabViewModel", "LoadErrors");
            }
        }

        /// <summary>
        /// The loop stops at the first row whose Type ranks above the new one, so the new row goes
        /// after all rows of equal or lower rank. For example, with types ranked A, A, C and a new
        /// A, index ends at 2. Duplicates are then dropped: controller errors are compared by
        /// ErrorIndex, and all other types by Type alone.
        /// </summary>
        private void AddNotification(NotificationViewModel notificationViewModel)
        {
            int index = 0;
            for (; index < this.Notifications.Count; index++)
            {
                if (this.Notifications[index].Type > notificationViewModel.Type)
                {
                    break;
                }
            }

            if (notificationViewModel.Type == NotificationType.ControllerError)
            {
                if (this.Notifications.Any(notification => notification.Type == NotificationType.ControllerError && notification.ErrorIndex == notificationViewModel.ErrorIndex))
                {
                    return;
                }
            }
            else if (this.Notifications.Any(notification => notification.Type == notificationViewModel.Type))
            {
                return;
            }

            this.Notifications.Insert(index, notificationViewModel);
        }

        private void ResolveDaliUartLampFailureAction(NotificationViewModel obj)
        {
        }

        /// <summary>
        /// The DALI troubleshooting pages, here and for no detected device, open only in the
        /// Control app; otherwise resolving does nothing.
        /// </summary>
        private void ResolveDaliUartShortcutAction(NotificationViewModel obj)
        {
            if (this._appInfo.AppType == AppType.Control)
            {
                this.ShowViewModel<DaliShortcutTroubleshootingViewModel>((BaseViewModelParameter)null);
            }
        }

        private void ResolveDaliUartNoiseAction(NotificationViewModel obj)
        {
        }

        private void ResolveDaliUartNoDeviceAction(NotificationViewModel obj)
        {
            if (this._appInfo.AppType == AppType.Control)
            {
                this.ShowViewModel<NoDaliTroubleshootingViewModel>((BaseViewModelParameter)null);
            }
        }

        private void ResolveNewFirmwareAction(NotificationViewModel obj)
        {
            this.ShowModalViewModel<UpdateFirmwareViewModel>(null);
        }

        /// <summary>
        /// Used when an earlier update is partly done; its parameter asks the update page to start
        /// the update immediately.
        /// </summary>
        private void ResolveNewFirmwareActionWithAutoStart(NotificationViewModel obj)
        {
            this.ShowModalViewModel<UpdateFirmwareViewModel>(new UpdateFirmwareViewModel.Parameter { ShouldStartUpdateImmediately = true });
        }

        /// <summary>
        /// Asks for confirmation and shows a loading indicator only if the user agrees. The finally
        /// block always hides the indicator, even after a declined prompt or a failed stop, and the
        /// row itself is not removed here.
        /// </summary>
        private async void StopPresentationMode(NotificationViewModel obj)
        {
            try
            {
                if (await this._userDialogs.ConfirmAsync(AppResources.StopPresentationModeMessage, string.Empty, AppResources.Yes, AppResources.No))
                {
                    this._userDialogs.ShowLoading(AppResources.PleaseWait);
                    await this.ActiveController.StopPresentationModeAsync();
                }
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "NotificationsTabViewModel", "StopPresentationMode");
            }
            finally
            {
                this._userDialogs.HideLoading();
            }
        }

        private void RemoveAction(NotificationViewModel notificationViewModel)
        {
        }

        /// <summary>
        /// Calls the converter with null target type, parameter and culture and casts the result to
        /// string.
        /// </summary>
        private string ConvertNotificationTypeToImageName(NotificationType notificationType)
        {
            return (string)this._notificationTypeToImageConverter.Convert(notificationType, null, null, null);
        }
    }
}
