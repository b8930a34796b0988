/*
 * Drives the real-time clock section of the configuration page for the active controller. Getters
 * read the controller's RtcManager date-time and local-time blocks, and setters forward changed
 * flags to it. Each write path ends by re-reading or re-raising the affected properties.
 * RtcUpdateDataAsync is the common path: it reads both time blocks and then calls
 * RefreshUiProperties. With no active controller the getters fall back to defaults and most
 * writers return early. StartRefreshControllerDT and StopRefreshControllerDT toggle a shared flag
 * that keeps a background loop re-reading the clock every minute.
 */
namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    using Acr.UserDialogs;
    using Models;
    using Models.Enums;
    using Prism.Events;
    using Resources;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Utils;
    using ViewModels.Common;
    using Xamarin.Forms;

    public class ConfBaseRtcViewModel : ConnectionBaseViewModel
    {
        public bool RtcTimeZoneAutomatic { get; set; } = true;

        /// <summary>
        /// Loop flag for RefreshControllerDataTimeTask. It stays false until
        /// StartRefreshControllerDT sets it, and clearing it ends the loop on its next pass.
        /// </summary>
        private bool _refreshControllerDataTimeEnabled;

        public ConfBaseRtcViewModel()
        {
            _refreshControllerDataTimeEnabled = false;
        }

        public bool IsRtcGroupModified => false;

        // RTC SYSTEM - DATE TIME                    
        public bool IsButtonForceRestoreVisible => IsSupportedByApp(AppFeaturesType.ConfRtcForceRestoreDefaultConfiguration);
        public bool RtcEnableEdit => false;
        public bool RtcSynchTimeAllowedByAdminApp
        {
            // Reads the admin sync bit from the cached DateTimeUtc block, and gives false when no
            // controller is active.
            get => ActiveController?.RtcManager.DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp ?? false;
            set
            {
                // Only a real change is sent, so a binding that writes back the current value
                // issues no controller command.
                if (value != (ActiveController?.RtcManager.DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp ?? false))
                    this.SetRtcSynchTimeAllowedByAdminApp(value);
            }
        }
        public bool RtcSynchTimeAllowedByUserApp
        {
            get => ActiveController?.RtcManager.DateTimeUtc.ConfBitSynchTimeAllowedByUserApp ?? false;
            set
            {
                if (value != (ActiveController?.RtcManager.DateTimeUtc.ConfBitSynchTimeAllowedByUserApp ?? false))
                    this.SetRtcSynchTimeAllowedByUserApp(value);
            }
        }
        public bool RtcAutomaticModeEnabled
        {
            get => ActiveController?.RtcManager.DateTimeUtc.ConfBitDateTimeAutomatic ?? false;
            set
            {
                // Switching to automatic also triggers a forced sync inside
                // SetRtcAutomaticModeEnabled.
                if (value != (ActiveController?.RtcManager.DateTimeUtc.ConfBitDateTimeAutomatic ?? false))
                    this.SetRtcAutomaticModeEnabled(value);
            }
        }
        public bool RtcManualModeEnabled => !RtcAutomaticModeEnabled;

        /// <summary>
        /// The raw offset is divided by 10 and formatted with a sign: 20 gives "+2", -20 gives
        /// "-2", and 0 or no controller gives "0".
        /// </summary>
        public string RtcTimeZoneTime => string.Format("{0:+#;-#;0}", (ActiveController?.RtcManager.DateTimeUtc.TimeZoneOffsetTime ?? 0) / 10);
        public string RtcTimeZoneLocation => TimeZoneInfo.Local.DisplayName;

        public DateTime RtcUtcDateTime => ActiveController?.RtcManager.DateTimeUtc.UtcDateTime ?? default;
        public TimeSpan RtcUtcTime => ActiveController?.RtcManager.DateTimeUtc.UtcDateTime.TimeOfDay ?? default;
        /// <summary>
        /// Falls back to default(DateTime) when no controller is active, and formats as abbreviated
        /// weekday, day, month name, year and 24-hour time.
        /// </summary>
        public string DTcontroller => $"{ActiveController?.RtcManager.LocalTime.RtcCurrentLocalTime ?? default:ddd, dd MMM yyyy HH:mm}";
        public string DTtimeZoneOffset => string.Format(AppResources.RtcTimeZoneOffset, RtcTimeZoneTime, RtcTimeZoneLocation);

        public bool DstIsSupportedInTimeZone => TimeZoneInfo.Local.SupportsDaylightSavingTime;
        public bool DstIsActiveNow => ActiveController?.RtcManager.LocalTime.RtcCurrentLocalTime.IsDaylightSavingTime() ?? false;
        public bool DstIsEnabled => ActiveController?.RtcManager.DateTimeUtc.ConfBitDstRuleEnabled ?? false;

        public string RtcDstDescription => AppResources.RtcDstDescription;
        public bool IsRtcDstGroupVisible => IsAppShowedDiagnostic;
        /// <summary>
        /// Unlike most flags here, the DST bits default to true when no controller is active.
        /// </summary>
        public bool RtcDstAutomatic => ActiveController?.RtcManager.DateTimeUtc.ConfBitDstRuleAutomatic ?? true;
        public bool RtcDstRuleEnabled
        {
            get => ActiveController?.RtcManager.DateTimeUtc.ConfBitDstRuleEnabled ?? true;
            set
            {
                if ((ActiveController?.RtcManager.DateTimeUtc.ConfBitDstRuleEnabled ?? true) != value)
                    SetDstRuleEnabledAsync(value);
            }
        }

        /// <summary>
        /// Visible only for permission levels that compare at or below UserPermissions.None.
        /// </summary>
        public bool IsRtcDstRuleVisible => UserService.GetUserPermissions() <= UserPermissions.None;
        public bool IsRtcDstRuleEditEnabled => UserService.GetUserPermissions() <= UserPermissions.None;

        public bool RtcDstRuleAutomatic
        {
            get => ActiveController?.RtcManager.DateTimeUtc.ConfBitDstRuleAutomatic ?? true;
            set
            {
                // The change is captured before the local write below. Compared afterwards, the
                // values would always match and the controller write would be skipped.
                bool changed = (ActiveController?.RtcManager.DateTimeUtc.ConfBitDstRuleAutomatic ?? true) != value;
                ActiveController.RtcManager.DateTimeUtc.ConfBitDstRuleAutomatic = value;
                RaisePropertyChanged(() => RtcDstRuleAutomatic);

                if (changed)
                    SetDstRuleAutomaticAsync(value);
            }
        }
        public bool IsRtcDstRuleAutomaticVisible => UserService.GetUserPermissions() <= UserPermissions.None;
        public bool IsRtcDstRuleAutomaticEditEnabled => UserService.GetUserPermissions() <= UserPermissions.None;

        public ICommand RtcForceSyncCommand => new Command(RtcForceSync);
        public ICommand RtcReadTimeCommand => new Command(RtcReadTimeAsync);
        public ICommand ForceRestoreDefaultRtcConfigurationCommand => new Command(ForceRestoreDefaultRtcConfiguration);

        /// <summary>
        /// The loading indicator is shown on every call, but the sync and re-read only happen in
        /// automatic mode with a controller present.
        /// </summary>
        private async void RtcForceSync()
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait, null);
            if (RtcAutomaticModeEnabled && (ActiveController != null))
            {
                await ActiveController.RtcManager.SyncRtcTimeAndZoneUtc(true);
                await RtcUpdateDataAsync();
            }
            UserDialogs.HideLoading();
        }
        private async void RtcReadTimeAsync()
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait, null);
            await RtcUpdateDataAsync();
            UserDialogs.HideLoading();
        }

        private async void ForceRestoreDefaultRtcConfiguration()
        {
            IsBusy = true;
            // Holds the busy state around CheckSynchronizationAsync(true, true), then re-raises
            // all bindings without re-reading the clock.
            await ActiveController.RtcManager.CheckSynchronizationAsync(true, true);
            RefreshUiProperties();
            IsBusy = false;
        }

        private async void SetRtcSynchTimeAllowedByAdminApp(bool enable)
        {
            if (ActiveController == null)
                return;

            UserDialogs.ShowLoading(AppResources.PleaseWait, null);
            await ActiveController.RtcManager.SetConfBitSynchTimeAllowedByAdminApp(enable);
            // Enabling also runs CheckSynchronizationAsync(false, false) before the loading
            // indicator is hidden.
            if (enable)
                await ActiveController.RtcManager.CheckSynchronizationAsync(false, false);

            UserDialogs.HideLoading();
            // Both sync flags are re-raised after either one is written.
            await RaisePropertyChanged(() => RtcSynchTimeAllowedByAdminApp);
            await RaisePropertyChanged(() => RtcSynchTimeAllowedByUserApp);
        }

        private async void SetRtcSynchTimeAllowedByUserApp(bool enable)
        {
            if (ActiveController == null)
                return;

            UserDialogs.ShowLoading(AppResources.PleaseWait, null);
            await ActiveController.RtcManager.SetConfBitSynchTimeAllowedByUserApp(enable);
            UserDialogs.HideLoading();
            await RaisePropertyChanged(() => RtcSynchTimeAllowedByAdminApp);
            await RaisePropertyChanged(() => RtcSynchTimeAllowedByUserApp);
        }

        private async void SetRtcAutomaticModeEnabled(bool enable)
        {
            if (ActiveController == null)
                return;

            await ActiveController.RtcManager.SetConfBitRtcAutomaticMode(enable);
            // RtcForceSync is started without awaiting, so the notifications below can fire before
            // its sync finishes. It checks RtcAutomaticModeEnabled again itself.
            if (enable)
                this.RtcForceSync();

            await RaisePropertyChanged(() => RtcAutomaticModeEnabled);
            await RaisePropertyChanged(() => RtcManualModeEnabled);
        }

        private async void SetDstRuleEnabledAsync(bool value)
        {
            if (ActiveController == null) return;
            await ActiveController.RtcManager.SetConfBitDstRuleEnabledAsync(value);
            // Waits 500 ms after the write before re-reading both clock blocks.
            await Task.Delay(500);
            await RtcUpdateDataAsync();
        }

        private async void SetDstRuleAutomaticAsync(bool value)
        {
            if (ActiveController == null) return;
            await ActiveController.RtcManager.SetConfBitDstRuleAutomaticAsync(value);
            await Task.Delay(500);
            await RtcUpdateDataAsync();
        }

        /// <summary>
        /// Reads the UTC block before the local-time block, then refreshes every binding. It does
        /// nothing when no controller is active.
        /// </summary>
        private async Task RtcUpdateDataAsync()
        {
            if (ActiveController == null)
                return;

            await ActiveController.RtcManager.DateTimeUtc.GetAsync(true);
            await ActiveController.RtcManager.LocalTime.GetAsync(true);
            RefreshUiProperties();
        }

        /// <summary>
        /// Re-raises every displayed clock, DST and visibility property in turn, awaiting each one.
        /// </summary>
        private async void RefreshUiProperties()
        {
            await RaisePropertyChanged(() => RtcAutomaticModeEnabled);
            await RaisePropertyChanged(() => RtcManualModeEnabled);

            await RaisePropertyChanged(() => RtcTimeZoneAutomatic);
            await RaisePropertyChanged(() => RtcDstAutomatic);

            await RaisePropertyChanged(() => RtcTimeZoneTime);
            await RaisePropertyChanged(() => RtcTimeZoneLocation);
            await RaisePropertyChanged(() => RtcUtcDateTime);
            await RaisePropertyChanged(() => RtcUtcTime);

            await RaisePropertyChanged(() => DTcontroller);
            await RaisePropertyChanged(() => DTtimeZoneOffset);
            await RaisePropertyChanged(() => DstIsSupportedInTimeZone);
            await RaisePropertyChanged(() => DstIsActiveNow);
            await RaisePropertyChanged(() => DstIsEnabled);

            await RaisePropertyChanged(() => IsRtcDstGroupVisible);
            await RaisePropertyChanged(() => RtcDstDescription);
            await RaisePropertyChanged(() => RtcDstRuleEnabled);

            await RaisePropertyChanged(() => IsRtcDstRuleVisible);
            await RaisePropertyChanged(() => IsRtcDstRuleEditEnabled);

            await RaisePropertyChanged(() => RtcDstRuleAutomatic);
            await RaisePropertyChanged(() => IsRtcDstRuleAutomaticVisible);
            await RaisePropertyChanged(() => IsRtcDstRuleAutomaticEditEnabled);
        }

        /// <summary>
        /// Polls once a second and re-reads the clock only after 60 seconds have passed since the
        /// last read, so the first read comes a minute after start. Stopping takes effect at the
        /// next check, within about a second or after a read already in progress.
        /// </summary>
        private async void RefreshControllerDataTimeTask()
        {
            DateTime dtStart = DateTime.Now;
            while (_refreshControllerDataTimeEnabled)
            {
                if ((DateTime.Now - dtStart).TotalSeconds >= 60.0)
                {
                    await RtcUpdateDataAsync();
                    dtStart = DateTime.Now;
                }
                else
                {
                    await Task.Delay(1000);
                }
            }
        }

        public void StartRefreshControllerDT()
        {
            _refreshControllerDataTimeEnabled = true;
            // Started without awaiting, so the loop keeps running until StopRefreshControllerDT
            // clears the flag.
            RefreshControllerDataTimeTask();
        }

        public void StopRefreshControllerDT()
        {
            _refreshControllerDataTimeEnabled = false;
        }
    }
}
