/*
 * Groups five controller time records that share one parameter handler, and keeps the controller
 * clock in line with the phone. CheckSynchronizationAsync and FullSynchronizationAsync read the
 * UTC date/time, DST and local time records. They then write either a default configuration or the
 * phone's time, zone and DST rule, and store the outcome in a private flag exposed as
 * IsUnSynchronized. Writes set fields on the local DateTimeUtc or SummerTimeConfig object and then
 * call SetAsync. The Configure methods read the record back, up to three tries, to verify it. The
 * public single-bit setters refresh the record with a forced GetAsync before changing one field.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public class RtcTime
    {
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Starts false and changes only in the two sync methods. Their return value is this field,
        /// so a path that leaves it untouched returns the result of an earlier call.
        /// </summary>
        private bool _isSynchronized;
        public DateTimeUtc DateTimeUtc { get; set; }
        public SummerTimeConfiguration SummerTimeConfig { get; set; }
        public CurrentLocalTime LocalTime { get; set; }
        public RtcLocalization LocalizationInfo { get; set; }
        public RtcStatus Status { get; set; }

        #region Properties
        public bool IsUnSynchronized => !_isSynchronized;

        #endregion
        #region Constructors

        /// <summary>
        /// Status and LocalizationInfo are built here but no method in this class reads or writes
        /// them. The dialog service is used only for the out-of-sync alert.
        /// </summary>
        public RtcTime(IPcsParameterHandler parameterHandler)
        {
            _isSynchronized = false;
            _userDialogs = ServiceUtils.GetService<IUserDialogs>();
            DateTimeUtc = new DateTimeUtc(parameterHandler);
            SummerTimeConfig = new SummerTimeConfiguration(parameterHandler);
            LocalTime = new CurrentLocalTime(parameterHandler);
            LocalizationInfo = new RtcLocalization(parameterHandler);
            Status = new RtcStatus(parameterHandler);
        }
        #endregion

        public async Task<bool> CheckSynchronizationAsync(bool ForceUpdate = false, bool forceRestoreDefaultRtcConfiguration = false)
        {
            // Reads three records in a fixed order, 100 ms apart; Item1 of each result tuple is
            // the success flag. ForceUpdate is passed to every read.
            var firstReadResult = (await DateTimeUtc.GetAsync(ForceUpdate));
            bool retVal0 = firstReadResult.Item1;
            await Task.Delay(100);
            var secondReadResult = (await SummerTimeConfig.GetAsync(ForceUpdate));
            bool retVal1 = secondReadResult.Item1;
            await Task.Delay(100);
            var thirdResult = (await LocalTime.GetAsync(ForceUpdate));
            bool retVal2 = thirdResult.Item1;

            // All three reads must succeed. If any fails, the flag is cleared and the user sees
            // the out-of-sync alert.
            if (retVal0 && retVal1 && retVal2)
            {
                // Check  for unconfigured rtc
                if (LocalTime.IsUnconfigured || forceRestoreDefaultRtcConfiguration)
                {
                    // && binds tighter than ||, so this is forceRestore, or (admin app and admin
                    // bit), or (user app and user bit). A forced restore skips the permission
                    // check.
                    if (forceRestoreDefaultRtcConfiguration || (Syrovio.IsAdminApp && DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp || Syrovio.IsUserApp && DateTimeUtc.ConfBitSynchTimeAllowedByUserApp))
                    {
                        // The verdict comes from a fresh forced LocalTime read. If the default
                        // configuration fails, the flag is left as it was.
                        if (await ConfigureRtcToDefaultAsync())
                        {
                            await LocalTime.GetAsync(true);
                            _isSynchronized = LocalTime.IsControllerSynchronizedWithApp;
                        }
                    }
                }
                else
                {
                    //Update settings if time was synchronized and Customer wants synced time.
                    if (((Syrovio.IsAdminApp && DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp) ||
                        (Syrovio.IsUserApp && DateTimeUtc.ConfBitSynchTimeAllowedByUserApp)) &&
                        DateTimeUtc.ConfBitDateTimeAutomatic)
                    {
                        // The write result is ignored; the verdict is the local time read 30 ms
                        // later. If permission or ConfBitDateTimeAutomatic is missing, nothing is
                        // written and the flag keeps its earlier value.
                        await SyncRtcTimeAndZoneUtc();
                        await Task.Delay(30);
                        await LocalTime.GetAsync(forceUpdate: true);
                        _isSynchronized = LocalTime.IsControllerSynchronizedWithApp;
                    }
                }
            }
            else
            {
                _isSynchronized = false;
                await _userDialogs.AlertAsync(AppResources.RtcOutOfSync, null, AppResources.Ok);
            }
            return _isSynchronized;
        }

        /// <summary>
        /// This function is used for Andorid where is needed to do the UTC time synchronization before the search is finished.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> FullSynchronizationAsync(bool ForceUpdate = false)
        {
            // Each record is read until it succeeds, at most three times. For example, if the DST
            // read fails on the first pass only, DateTimeUtc is read once and SummerTimeConfig
            // twice.
            bool dateTimeutcRetVal = false;
            bool retVal1 = false;
            bool retVal2 = false;

            for(int i = 0; i < 3; i++)
            {
                if(!dateTimeutcRetVal)
                {
                    var firstReadResult = (await DateTimeUtc.GetAsync(ForceUpdate));
                    dateTimeutcRetVal = firstReadResult.Item1;
                    await Task.Delay(100);
                }
                if(!retVal1)
                {
                    var secondReadResult = (await SummerTimeConfig.GetAsync(ForceUpdate));
                    retVal1 = secondReadResult.Item1;
                    await Task.Delay(100);
                }
                if(!retVal2)
                {
                    var thirdResult = (await LocalTime.GetAsync(ForceUpdate));
                    retVal2 = thirdResult.Item1;
                    await Task.Delay(100);
                }
            }

            // The configuration bits are rewritten only on an unconfigured controller, but the
            // time, zone and DST rule are always written. Passing true skips the helpers' own
            // pre-reads, since all three records were just read.
            if (dateTimeutcRetVal && retVal1 && retVal2)
            {
                bool isConfigurationBitSynchronized = false;
                bool isUtcDataAndZoneSynchronized = false;
                bool isRtcRuleSynchronized = false;

                //if the controller is factory reseted the configuration bit and TimeSynchronization are setted to false in the controller
                //we have to configure the configuration on our own.
                if (LocalTime.IsUnconfigured)
                {
                    isConfigurationBitSynchronized = await ConfigureConfigurationBitToDefaultAsync(isDateTimeUtcSynchronized: true);
                }
                else
                {
                    isConfigurationBitSynchronized = true;
                }

                //always writing the actual phone date on the controller.
                isUtcDataAndZoneSynchronized = await ConfigureUtcDataAndZoneAsync(isDateTimeUtcSynchronized: true);
                //Configure the DST rule for the controller.
                isRtcRuleSynchronized = await ConfigureRtcRuleAsync(isRtcRuleSynchronized: true);

                // Only true when all three steps verified their read-back.
                _isSynchronized = isConfigurationBitSynchronized && isUtcDataAndZoneSynchronized && isRtcRuleSynchronized;
                return _isSynchronized;
            }
            // A read failure returns false without showing the alert or touching the flag.
            return false;
        }

        /// <summary>
        /// With isDateTimeUtcSynchronized false, the record is first read, up to three tries. All
        /// six configuration bits are then set true and written. Success needs a read-back, again
        /// up to three tries, in which all six bits came back true.
        /// </summary>
        private async Task<bool> ConfigureConfigurationBitToDefaultAsync(bool isDateTimeUtcSynchronized = false)
        {
            bool retVal;

            //reading the current utc date and timezone data.
            if(!isDateTimeUtcSynchronized)
            {
                retVal = false;
                //retry a few times, the syncronization is very important
                for (var i = 0; i < 3; i++)
                {
                    if(!retVal)
                    {
                        var dateTimeUtcResult = (await DateTimeUtc.GetAsync(true));
                        retVal = dateTimeUtcResult.Item1;
                        await Task.Delay(100);
                    }
                }
                //readData 
                if (!retVal)
                {
                    return false;
                }
            }

            // These only change the local record; nothing reaches the controller until SetAsync.
            DateTimeUtc.ConfBitDstRuleEnabled = true;
            DateTimeUtc.ConfBitDateTimeAutomatic = true;
            DateTimeUtc.ConfBitTimeZoneAutomatic = true;
            DateTimeUtc.ConfBitDstRuleAutomatic = true;
            DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp = true;
            //This is time correction if user does not logged in (e.g.: AMP Controllers do not need login, so is working time all the time.)
            DateTimeUtc.ConfBitSynchTimeAllowedByUserApp = true;
            if (await DateTimeUtc.SetAsync())
            {
                retVal = false;
                //retry a few times, the syncronization is very important
                for (var i = 0; i < 3; i++)
                {
                    if (!retVal)
                    {
                        var dateTimeUtcResult = (await DateTimeUtc.GetAsync(true));
                        retVal = dateTimeUtcResult.Item1;
                        await Task.Delay(100);
                    }
                }
                //readData 
                if (!retVal)
                {
                    return false;
                }

                // Checks the values just read from the controller, not the ones written.
                return (DateTimeUtc.ConfBitDstRuleEnabled &&
                    DateTimeUtc.ConfBitDateTimeAutomatic &&
                    DateTimeUtc.ConfBitTimeZoneAutomatic &&
                    DateTimeUtc.ConfBitDstRuleAutomatic &&
                    DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp &&
                    DateTimeUtc.ConfBitSynchTimeAllowedByUserApp);
            }

            return false;
        }

        /// <summary>
        /// Same read, write, read-back pattern as the configuration bits. It writes the standard
        /// zone offset and the current UTC time, then waits 200 ms before reading back. Success
        /// needs the read-back offset to equal a freshly computed one and the controller to report
        /// its UTC as synchronized.
        /// </summary>
        private async Task<bool> ConfigureUtcDataAndZoneAsync(bool isDateTimeUtcSynchronized = false)
        {
            bool retVal;
            //reading the current utc date and timezone data.
            if (!isDateTimeUtcSynchronized)
            {
                retVal = false;
                //retry a few times, the syncronization is very important
                for (var i = 0; i < 3; i++)
                {
                    if (!retVal)
                    {
                        var dateTimeUtcResult = (await DateTimeUtc.GetAsync(true));
                        retVal = dateTimeUtcResult.Item1;
                        await Task.Delay(100);
                    }
                }

                //readData 
                if (!retVal)
                {
                    return false;
                }
            }
            DateTimeUtc.TimeZoneOffsetTime = TimeZoneOffsetTimeInDh();

            DateTimeUtc.UtcDateTime = DateTime.UtcNow;
            if (await DateTimeUtc.SetAsync())
            {
                await Task.Delay(200);
                retVal = false;
                //retry a few times, the syncronization is very important
                for (var i = 0; i < 3; i++)
                {
                    if (!retVal)
                    {
                        var dateTimeUtcResult = (await DateTimeUtc.GetAsync(true));
                        retVal = dateTimeUtcResult.Item1;
                        await Task.Delay(100);
                    }
                }

                //readData 
                if (!retVal)
                {
                   return false;
                }

                var isTimeZoneSynchronized = DateTimeUtc.TimeZoneOffsetTime== TimeZoneOffsetTimeInDh();
                var isUtcSynchronized = DateTimeUtc.IsUtcControllerSynchronized;
                return isTimeZoneSynchronized && isUtcSynchronized;
            }

            return false;
        }

        /// <summary>
        /// Passing true means the DST record was already read and skips the pre-read. The rule is
        /// filled from the phone's time zone, written, read back up to three times, and judged by
        /// IsDstRuleSynchronized.
        /// </summary>
        private async Task<bool> ConfigureRtcRuleAsync(bool isRtcRuleSynchronized = false)
        {
            bool retVal;
            if (!isRtcRuleSynchronized)
            {
                retVal = false;
                //retry a few times, the syncronization is very important
                for (var i = 0; i < 3; i++)
                {
                    if (!retVal)
                    {
                        var summerTimeConfigResult = await SummerTimeConfig.GetAsync(true);
                        retVal = summerTimeConfigResult.Item1;
                        await Task.Delay(100);
                    }
                }

                //readData 
                if (!retVal)
                {
                    return false;
                }
            }

            SummerTimeConfig.SetSummetTimeTableFromMobile();

            if (await SummerTimeConfig.SetAsync())
            {
                retVal = false;
                //retry a few times, the syncronization is very important
                for (var i = 0; i < 3; i++)
                {
                    if (!retVal)
                    {
                        var summerTimeConfigResult = await SummerTimeConfig.GetAsync(true);
                        retVal = summerTimeConfigResult.Item1;
                        await Task.Delay(100);
                    }
                }

                // If GetAsync fails, faster to return in that case
                if (!retVal)
                {
                    return false;
                }
                return SummerTimeConfig.IsDstRuleSynchronized;
            }
            return false;
        }

        /// <summary>
        /// Sets the six configuration bits locally; they reach the controller inside
        /// SyncRtcTimeAndZoneUtc's single SetAsync, together with zone and time. Then the fixed DST
        /// rule is written. There is no read-back. Because &amp;= does not short-circuit, the DST
        /// write runs even if the first write failed.
        /// </summary>
        private async Task<bool> ConfigureRtcToDefaultAsync()
        {
            bool syncStatus = false;
            DateTimeUtc.ConfBitDstRuleEnabled = true;
            DateTimeUtc.ConfBitDateTimeAutomatic = true;
            DateTimeUtc.ConfBitTimeZoneAutomatic = true;
            DateTimeUtc.ConfBitDstRuleAutomatic = true;
            DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp = true;
            DateTimeUtc.ConfBitSynchTimeAllowedByUserApp = true;
            syncStatus = await SyncRtcTimeAndZoneUtc();
            await Task.Delay(100);
            syncStatus &= await SyncDstRule();
            await Task.Delay(100);

            return syncStatus;
        }

        /// <summary>
        /// The optional refresh read's result is ignored. The return value reports only whether the
        /// write succeeded, not whether the controller took the values.
        /// </summary>
        public async Task<bool> SyncRtcTimeAndZoneUtc(bool forceReadThenWrite = false)
        {
            if (forceReadThenWrite)
            {
                await DateTimeUtc.GetAsync(forceReadThenWrite);
                await Task.Delay(100);
            }

            DateTimeUtc.TimeZoneOffsetTime = TimeZoneOffsetTimeInDh();

            DateTimeUtc.UtcDateTime = DateTime.UtcNow;
            bool retVal = await DateTimeUtc.SetAsync();
            return retVal;
        }

        public async Task<bool> SyncDstRule(bool forceReadThenWrite = false)
        {
            // Fixed rule: start in month 3 with latest day 31, on Sunday, at hour 2; stop in month
            // 10 with latest day 31, on Sunday, at hour 3.
            SummerTimeConfig.DstStartMonth = 3;
            SummerTimeConfig.DstStartLatestDay = 31;
            SummerTimeConfig.DstStartWeekDay = WeekDays.Sunday;
            SummerTimeConfig.ActivationHour = 2;
            SummerTimeConfig.DstStopMonth = 10;
            SummerTimeConfig.DstStopLatestDay = 31;
            SummerTimeConfig.DstStopWeekDay = WeekDays.Sunday;
            SummerTimeConfig.DeactivationHour = 3;
            bool retVal = await SummerTimeConfig.SetAsync();
            return retVal;
        }

        /// <summary>
        /// Standard offset in tenths of an hour: the current UTC offset, less one hour while local
        /// DST is active, times 10. For example, UTC+2 in summer gives (2−1)×10 = 10, UTC+5:30
        /// without DST gives 55, and UTC−3:30 gives −35.
        /// </summary>
        public static sbyte TimeZoneOffsetTimeInDh()
        {
            var isDst = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);
            return (sbyte)((DateTimeOffset.Now.Offset.TotalHours - (isDst ? 1 : 0)) * 10);
        }

        /// <summary>
        /// dt is stored as given, with no UTC conversion. The zone offset keeps the value just
        /// read, and failures of the read or write are not reported.
        /// </summary>
        public async Task SetDateTime(DateTime dt)
        {
            await DateTimeUtc.GetAsync(true);
            DateTimeUtc.UtcDateTime = dt;
            await DateTimeUtc.SetAsync();
        }

        public async Task SetConfBitSynchTimeAllowedByAdminApp(bool enabled)
        {
            await DateTimeUtc.GetAsync(true);
            DateTimeUtc.ConfBitSynchTimeAllowedByAdminApp = enabled;
            await DateTimeUtc.SetAsync();
        }

        public async Task SetConfBitSynchTimeAllowedByUserApp(bool enabled)
        {
            await DateTimeUtc.GetAsync(true);
            DateTimeUtc.ConfBitSynchTimeAllowedByUserApp = enabled;
            await DateTimeUtc.SetAsync();
        }

        /// <summary>
        /// Enabling runs the full default setup: all six bits, the phone time and zone, and the
        /// fixed DST rule. Disabling clears only ConfBitDateTimeAutomatic.
        /// </summary>
        public async Task SetConfBitRtcAutomaticMode(bool enabled)
        {
            await DateTimeUtc.GetAsync(true);
            if (enabled)
            {
                await ConfigureRtcToDefaultAsync();
            }
            else
            {
                DateTimeUtc.ConfBitDateTimeAutomatic = enabled;
                await DateTimeUtc.SetAsync();
            }
        }

        public async Task SetConfBitDstRuleEnabledAsync(bool value)
        {
            await DateTimeUtc.GetAsync(true);
            DateTimeUtc.ConfBitDstRuleEnabled= value;
            await DateTimeUtc.SetAsync();
        }
        public async Task SetConfBitDstRuleAutomaticAsync(bool value)
        {
            await DateTimeUtc.GetAsync(true);
            DateTimeUtc.ConfBitDstRuleAutomatic = value;
            await DateTimeUtc.SetAsync();
        }
    }
}
