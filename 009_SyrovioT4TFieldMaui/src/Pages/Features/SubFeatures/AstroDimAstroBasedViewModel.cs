/*
 * Builds and validates an astronomical dimming schedule for one lighting feature and shows its
 * estimated energy saving. In the computed mode, CalculateSchedulerValues turns the feature's
 * location into sun times for each date of the current year and derives the four intermediate
 * switch times from the feature's reference schedule. SetSchedulerValue then copies the entry for
 * AstroBasedDate into ScheduleTime. In manual mode, the user edits times 1 and 6 through a popup,
 * UpdateTime checks each edit, and the inner times are recomputed. Both paths end in the error
 * validation, which sets the IsValid flags on the feature's output levels. Location and
 * feature-change messages, the daylight-saving switch and level changes all re-run this pipeline
 * and refresh the saving text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Controls;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.LocationService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    /// <summary>
    /// View model for the astro-based schedule; IsEditable, Logger, Title, IsEnabled, Lock and
    /// Cleanup come from BaseFeatureViewModel.
    /// </summary>
    public class AstroDimAstroBasedViewModel : BaseFeatureViewModel
    {
        /// <summary>
        /// Supplies the location, mode, reference schedule, fade times, dim start and the
        /// DimmingLevels object that every calculation here reads.
        /// </summary>
        private IAstroDimFeature _astroDimFeature;
        private IDimmingModeData _dimmingFeature;
        private IOperatingCurrentFeature _operatingCurrentFeature;
        /// <summary>
        /// Used only to open the time-picker popup.
        /// </summary>
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Field order matters: _astroDimFeature is assigned before ScheduleOutputLevel is touched,
        /// because that property reads _astroDimFeature.DimmingLevels.
        /// </summary>
        public AstroDimAstroBasedViewModel
        (IAstroDimFeature astroDimFeature, IDimmingModeData dimmingModeFeature, IOperatingCurrentFeature operatingCurrentFeature
            , IKeyService keyService, INavigationService navigationService) : base(keyService)
        {
            // The delegate is given to LocalizedString, and a missing resource falls back to an
            // empty title.
            Title = new LocalizedString(() => AppResources.F_NavigationDimming ?? "");

            // astroDimFeature must also implement IFeature; otherwise the cast yields null and
            // reading Info throws.
            var feature = astroDimFeature as IFeature;
            IsEnabled = feature.Info.IsEnabled;
            Lock = feature.Info.Lock;

            _navigationService = navigationService;
            _astroDimFeature = astroDimFeature;
            _dimmingFeature = dimmingModeFeature;
            _operatingCurrentFeature = operatingCurrentFeature;
            ScheduleModeSelectedIndex = 0;
            // Goes through the ScheduleTime setter, so UpdateTime is attached to this initial
            // TimeValue.
            ScheduleTime = new TimeValue();
            // Removing before adding leaves exactly one subscription, so level changes refresh
            // CalculateDayLightSaving once each.
            ScheduleOutputLevel.Changed -= new System.EventHandler<int>(this.UpdateEnergySaving);
            ScheduleOutputLevel.Changed += new System.EventHandler<int>(this.UpdateEnergySaving);

            // Times 2 to 5 start locked; OnSetTimeCommand opens the popup for them only when this
            // flag and IsEditable are both true.
            IsTimeEnabled = false;

            InitialiseCommands();

            // Registration must happen only once per instance, because WeakReferenceMessenger
            // throws when the same recipient registers the same message type twice.
            SubscribeToMessages();
        }

        /// <summary>
        /// Undoes the constructor's subscriptions before the base cleanup runs.
        /// </summary>
        public override System.Threading.Tasks.Task Cleanup()
        {
            UnsubscribeToMessages();
            // The level object belongs to the feature, and the event subscription holds a
            // reference to this view model until it is removed here.
            ScheduleOutputLevel.Changed -= new System.EventHandler<int>(this.UpdateEnergySaving);
            return base.Cleanup();
        }

        /// <summary>
        /// The handlers ignore the recipient argument and call this instance's methods through the
        /// closure.
        /// </summary>
        private void SubscribeToMessages()
        {
            // A new astro location rebuilds the year table and updates the saving text.
            WeakReferenceMessenger.Default.Register<SelectedAstroLocationEvent>(this, (r, m) =>
            {
                OnChangeAstroLocation(m);
            });

            // A change to the feature itself only re-runs UpdateScheduleValues, which already
            // raises the saving text change.
            WeakReferenceMessenger.Default.Register<Syrovio.TFTBackend.Messaging.Events.AstroDimFeatureChangedEvent>(this, (r, m) =>
            {
                OnAstroDimUpdate(m);
            });
        }

        private void UnsubscribeToMessages()
        {
            WeakReferenceMessenger.Default.Unregister<SelectedAstroLocationEvent>(this);
            WeakReferenceMessenger.Default.Unregister<Syrovio.TFTBackend.Messaging.Events.AstroDimFeatureChangedEvent>(this);
        }

        /// <summary>
        /// Bound to the time buttons; the command parameter is the index of the time element (1 to
        /// 6).
        /// </summary>
        public ICommand SetTimeCommand { get; set; }


        private void InitialiseCommands()
        {
            SetTimeCommand = new Command<int>(OnSetTimeCommand);
        }

        /// <summary>
        /// Times 1 and 6 are gated by IsTime1and6Enabled and all other indices by IsTimeEnabled;
        /// when the matching flag is false, the command does nothing.
        /// </summary>
        private async void OnSetTimeCommand(int itemSelected)
        {
            if ((itemSelected == 1 || itemSelected == 6) && IsTime1and6Enabled ||
                itemSelected != 1 && itemSelected != 6 && IsTimeEnabled)
            {
                // The popup edits a copy, so ScheduleTime is changed only through UpdateTime,
                // which can reject the value.
                TimeValue value = new TimeValue();
                ScheduleTime.CopyTo(value);
                // UpdateTime receives this copy as sender and reads the edited element from it.
                value.Changed -= new System.EventHandler<int>(UpdateTime);
                value.Changed += new System.EventHandler<int>(UpdateTime);


                var astroDimDimmingTimeParameter = new AstroDimViewModel.SetDimmingTimeParameter(true);
                astroDimDimmingTimeParameter.TimeItemSelected = itemSelected;
                astroDimDimmingTimeParameter.TimeValues = value;
                // The current time is passed as the picker's default.
                astroDimDimmingTimeParameter.DefaultValue = System.DateTime.Now;
                await _navigationService.ShowPopupAsync(typeof(DimmingTimeView), astroDimDimmingTimeParameter);
            }
        }

        /// <summary>
        /// The event payload is not read; only the fact that the location changed matters.
        /// </summary>
        private void OnChangeAstroLocation(SelectedAstroLocationEvent obj)
        {
            UpdateScheduleValues();
            UpdateEnergySaving(this, 0);
        }

        private void OnAstroDimUpdate(Syrovio.TFTBackend.Messaging.Events.AstroDimFeatureChangedEvent obj)
        {
            UpdateScheduleValues();
        }

        /// <summary>
        /// Matches the Changed event signature; sender and index are ignored and only the bound
        /// saving text is refreshed.
        /// </summary>
        private void UpdateEnergySaving(object sender, int e)
        {
            OnPropertyChanged(nameof(CalculateDayLightSaving));
        }

        /// <summary>
        /// Recalculates first, then copies values into ScheduleTime except in DawnToDawn manual
        /// mode, where CalculateSchedulerValues has already set the times from the user's times 1
        /// and 6.
        /// </summary>
        public void UpdateScheduleValues()
        {
            CalculateSchedulerValues();
            // The two branches together skip SetSchedulerValue only when the mode is DawnToDawn
            // and IsManualMode is true.
            if (_astroDimFeature.AstroDimMode == AstroDimMode.DawnToDawn && !IsManualMode)
            {
                SetSchedulerValue(AstroBasedDate.Day, AstroBasedDate.Month);
            }
            else if (_astroDimFeature.AstroDimMode != AstroDimMode.DawnToDawn)
            {
                SetSchedulerValue(AstroBasedDate.Day, AstroBasedDate.Month);
            }

            // CalculateDayLightSaving is computed on read, so raising the change makes the view
            // fetch a fresh value.
            OnPropertyChanged(nameof(CalculateDayLightSaving));
        }

        /// <summary>
        /// The reference day defaults to 21 December of the current year; only its day and month
        /// are used.
        /// </summary>
        private DateTime astroBasedDate = new DateTime(DateTime.Now.Year, 12, 21);
        
        /// <summary>
        /// The setter raises no change notification itself; it copies the matching schedule into
        /// ScheduleTime through SetSchedulerValue.
        /// </summary>
        public DateTime AstroBasedDate
        {
            get
            {
                return astroBasedDate;
            }
            set
            {
                astroBasedDate = value;
                SetSchedulerValue(astroBasedDate.Day, astroBasedDate.Month);
            }
        }

        /// <summary>
        /// Six time elements: 1 is the evening switch, 6 the next-morning switch, and 2 to 5 the
        /// intermediate dimming steps.
        /// </summary>
        private TimeValue scheduleTime;

        /// <summary>
        /// Each assigned TimeValue gets UpdateTime attached, and the -= keeps a single subscription
        /// if the same instance is assigned again.
        /// </summary>
        public TimeValue ScheduleTime 
        {
            get
            {
                return scheduleTime;
            }
            set
            {
                scheduleTime = value;
                scheduleTime.Changed -= new System.EventHandler<int>(UpdateTime);
                scheduleTime.Changed += new System.EventHandler<int>(UpdateTime); 
                OnPropertyChanged(nameof(ScheduleTime));
            }
        }

        /// <summary>
        /// Backing flag for IsTimeEnabled; setting it raises no change notification.
        /// </summary>
        public bool isTimeEnabled { get; set; }

        /// <summary>
        /// The effective value also requires IsEditable, so a non-editable feature never unlocks
        /// times 2 to 5.
        /// </summary>
        public bool IsTimeEnabled
        {
            get { return isTimeEnabled && IsEditable; }
            set
            {
                isTimeEnabled = value;
            }
        }

        /// <summary>
        /// Backing flag for IsTime1and6Enabled; SetManualScheduleTime and
        /// SetSunsetSunriseScheduleTime raise the change notification themselves.
        /// </summary>
        public bool isTime1and6Enabled { get; set; }

        /// <summary>
        /// True only in manual mode with an editable feature, since both mode switches set the flag
        /// from IsManualMode.
        /// </summary>
        public bool IsTime1and6Enabled
        {
            get { return isTime1and6Enabled && IsEditable; }
            set
            {
                isTime1and6Enabled = value;
            }
        }

        /// <summary>
        /// Handles edits coming from the popup copy (sender) or from ScheduleTime itself, where
        /// timeNum is the changed element index.
        /// </summary>
        private void UpdateTime(object sender, int timeNum)
        {
            // Detached while the element is written back and the inner times recomputed, so a
            // Changed event raised by these writes does not call this handler again.
            scheduleTime.Changed -= new System.EventHandler<int>(UpdateTime);

            TimeValue temp = sender as TimeValue;
            // The candidate comes from sender; ValidateScheduleTime either accepts it or returns
            // the element already in scheduleTime.
            scheduleTime[timeNum] = ValidateScheduleTime(temp, timeNum);

            // Recomputes times 2 to 5 and revalidates from the new time 1 or 6.
            CalculateSchedulerValues();
            OnPropertyChanged(nameof(ScheduleTime));
            scheduleTime.Changed += new System.EventHandler<int>(UpdateTime);
        }

        /// <summary>
        /// Returns the accepted value for element timeNum: the candidate from value, or
        /// scheduleTime's current element if the candidate breaks a rule; indices other than 1 and
        /// 6 pass through unchanged.
        /// </summary>
        private DateTime ValidateScheduleTime(TimeValue value, int timeNum)
        {
            // Time 1 must stay at least 5 minutes before time 6 on the same date, and on a
            // different date it must be at 12:00 or later.
            if (timeNum == 1)
            {
                if (value[timeNum].Day == scheduleTime.Element6.Day)
                {
                    // Example: with time 6 at 06:00, the limit is 05:55, so a time 1 of 05:57 on
                    // the same day is rejected and 05:50 is kept.
                    TimeSpan element6Time = new TimeSpan(scheduleTime.Element6.Hour, scheduleTime.Element6.Minute, scheduleTime.Element6.Second);
                    element6Time = element6Time.Subtract(new TimeSpan(0, 5, 0));
                    TimeSpan timeItem1 = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute, value[timeNum].Second);

                    // Only the time of day is compared here; the dates were already found equal.
                    if (element6Time <= timeItem1)
                    {
                        return scheduleTime[timeNum];
                    }

                    return value[timeNum];
                }
                else
                {
                    // When time 1 falls on another date than time 6, any time before noon is
                    // rejected.
                    TimeSpan maxSunsetTime = new TimeSpan(12, 00, 0); //12PM
                    TimeSpan timeItem1 = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute, value[timeNum].Second);

                    if (timeItem1 < maxSunsetTime)
                    {
                        return scheduleTime[timeNum];
                    }

                    return value[timeNum];
                }
            }
            else if (timeNum == 6)
            {
                // Mirror rule for time 6: more than 5 minutes after time 1 on the same date, and
                // no later than 11:59 otherwise.
                if (value[timeNum].Day == scheduleTime.Element1.Day)
                {
                    TimeSpan element1Time = new TimeSpan(scheduleTime.Element1.Hour, scheduleTime.Element1.Minute, scheduleTime.Element1.Second);
                    // Example: with time 1 at 23:58, the limit is 00:03 as a TimeSpan value, so a
                    // same-day time 6 of 00:02 is rejected.
                    element1Time = element1Time.Add(new TimeSpan(0, 5, 0));
                    TimeSpan timeItem6 = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute, value[timeNum].Second);

                    if (element1Time >= timeItem6)
                    {
                        return scheduleTime[timeNum];
                    }

                    return value[timeNum];
                }
                else
                {
                    // On a different date than time 1, a time 6 after 11:59 (for example 12:00) is
                    // rejected.
                    TimeSpan maxSunriseTime = new TimeSpan(11, 59, 00);
                    TimeSpan timeItem6 = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute, value[timeNum].Second);

                    if (timeItem6 > maxSunriseTime)
                    {
                        return scheduleTime[timeNum];
                    }

                    return value[timeNum];
                }
            }

            // Times 2 to 5 are not checked here; they are recomputed by CalculateSchedulerValues
            // right after.
            return value[timeNum];
        }

       

        /// <summary>
        /// Set from the sun times when manual mode starts; DefaultSunSetValue is also refreshed
        /// from the table in SetSchedulerValue.
        /// </summary>
        public DateTime DefaultSunRiseValue { get; set; }
        public DateTime DefaultSunSetValue { get; set; }

        /// <summary>
        /// Backing field; the getter adds the IsEditable condition.
        /// </summary>
        private bool isDaylightSavingEnabled;

        /// <summary>
        /// CalculateSchedulerValues reads this getter, so the one-hour shift applies only while the
        /// feature is also editable.
        /// </summary>
        public bool IsDaylightSavingEnabled
        {
            get
            {
                return isDaylightSavingEnabled && IsEditable;
            }

            set
            {
                isDaylightSavingEnabled = value;
                // Turning the shift on or off rebuilds the whole year table and reselects the
                // current date.
                UpdateScheduleValues();
                OnPropertyChanged(nameof(IsDaylightSavingEnabled));
            }
        }

        /// <summary>
        /// Computed on every read from the year table and the current output levels;
        /// CalculateSaving gives the whole-number argument for the format.
        /// </summary>
        public string CalculateDayLightSaving
        {
            get
            {
                return string.Format(AppResources.F_AstroDimAstroBasedEnergySaving, CalculateSaving());
            }
        }

        /// <summary>
        /// Backing flag, also written only through IsManualMode in this class.
        /// </summary>
        public bool isManualMode { get; set; }

        /// <summary>
        /// The setter notifies both IsManualMode and IsToBeHidden, because IsToBeHidden's getter is
        /// derived from this value.
        /// </summary>
        public bool IsManualMode
        {
            get { return isManualMode; }
            set
            {
                isManualMode = value;
                OnPropertyChanged(nameof(IsManualMode));
                OnPropertyChanged(nameof(IsToBeHidden));
            }
        }

        public bool isToBeHidden { get; set; }

        /// <summary>
        /// The getter uses only IsManualMode and IsEditable; the value stored by the setter does
        /// not affect it.
        /// </summary>
        public bool IsToBeHidden
        {
            get
            {
                return !IsManualMode && IsEditable;
            }
            set
            {
                isToBeHidden = value;
            }
        }

        /// <summary>
        /// One entry per date of the current year, rebuilt by CalculateSchedulerValues outside the
        /// DawnToDawn manual branch.
        /// </summary>
        private List<AstroSchedules> schedulerList;

        /// <summary>
        /// Created on first read, so callers see an empty list rather than null.
        /// </summary>
        public List<AstroSchedules> SchedulerList
        {
            get
            {
                if (null == schedulerList)
                {
                    schedulerList = new List<AstroSchedules>();
                }
                return schedulerList;
            }

            set
            {
                schedulerList = value;
                OnPropertyChanged(nameof(SchedulerList));
            }
        }

        /// <summary>
        /// The names are read from AppResources once, when the view model is built.
        /// </summary>
        public List<ScheduleMode> ScheduleModeList { get; set; } = new List<ScheduleMode>()
        {
            new ScheduleMode(AppResources.F_AstroDimSunriseSunset, ScheduleType.Sunrise_Sunset),
            new ScheduleMode(AppResources.F_AstroDimManual, ScheduleType.Manual),
        };

        /// <summary>
        /// Set to 0 in the constructor; no code in this class reads it or links it to
        /// ScheduleModeSelectedItem.
        /// </summary>
        public int ScheduleModeSelectedIndex { get; set; }

        private ScheduleMode scheduleModeSelectedItem;

        /// <summary>
        /// Selecting a mode seeds or recomputes ScheduleTime immediately; CalculateSchedulerValues
        /// later reads the stored item, so it must be set before those calculations succeed.
        /// </summary>
        public ScheduleMode ScheduleModeSelectedItem
        {
            get
            {
                return scheduleModeSelectedItem;
            }
            set
            {
                scheduleModeSelectedItem = value;
                // Reads SType from the assigned value, so assigning null throws here.
                if (scheduleModeSelectedItem.SType == ScheduleType.Manual)
                {
                    SetManualScheduleTime();
                }
                else
                {
                    SetSunsetSunriseScheduleTime();
                }

                // Repeats the notification already raised by the IsManualMode setter inside either
                // helper.
                OnPropertyChanged(nameof(IsManualMode));
            }
        }

        /// <summary>
        /// Switches back to computed times: the table is rebuilt and the entry for AstroBasedDate
        /// is copied into ScheduleTime.
        /// </summary>
        private void SetSunsetSunriseScheduleTime()
        {
            Logger.Trace($"User Input: Feature = {Title}, Property = IsManual, SetValue = {false}");
            // Cleared before recalculation, so SetSchedulerValue takes the table lookup path
            // instead of the manual path.
            IsManualMode = false;
            CalculateSchedulerValues();
            SetSchedulerValue(AstroBasedDate.Day, AstroBasedDate.Month);
            // Always false here, which locks times 1 and 6 again.
            IsTime1and6Enabled = IsManualMode;
            OnPropertyChanged(nameof(IsTime1and6Enabled));
        }

        /// <summary>
        /// Starts manual mode by seeding times 1 and 6 with the sun times for AstroBasedDate, then
        /// deriving times 2 to 5 from them.
        /// </summary>
        private void SetManualScheduleTime()
        {
            Logger.Trace($"User Input: Feature = {Title}, Property = IsManual, SetValue = {true}");
            IsManualMode = true;
            // Reset so that SetSchedulerValue uses the table lookup until the manual calculation
            // has run at least once.
            loopCount = 0;
            DateTime sunRiseDateTime, sunsetDateTime, temporaryDate;
            // The reference day and month are moved into the current year before the sun lookup.
            temporaryDate = new DateTime(DateTime.Now.Year, AstroBasedDate.Month, AstroBasedDate.Day);
            // The first out value is built from the day's Set time and the second from the next
            // day's Rise time, so here sunRiseDateTime holds the evening time and sunsetDateTime
            // the morning time.
            SetSunLocation(temporaryDate, out sunRiseDateTime, out sunsetDateTime);
            scheduleTime.Changed -= new System.EventHandler<int>(UpdateTime);
            // Element1 and DefaultSunSetValue get the evening time, and Element6 and
            // DefaultSunRiseValue get the next morning's time, with UpdateTime detached so these
            // writes are not checked.
            scheduleTime.Element1 = DefaultSunSetValue = sunRiseDateTime;
            scheduleTime.Element6 = DefaultSunRiseValue = sunsetDateTime;
            scheduleTime.Changed += new System.EventHandler<int>(UpdateTime);
            // In DawnToDawn mode this takes the manual branch, fills times 2 to 5 and increments
            // loopCount.
            CalculateSchedulerValues();
            // Always true here, which unlocks the popup for times 1 and 6 when the feature is
            // editable.
            IsTime1and6Enabled = IsManualMode;
            OnPropertyChanged(nameof(IsTime1and6Enabled));
            OnPropertyChanged(nameof(ScheduleTime));
        }

        /// <summary>
        /// Counts runs of the manual DawnToDawn calculation since manual mode started;
        /// SetSchedulerValue checks it for values above zero.
        /// </summary>
        int loopCount = 0;
        /// <summary>
        /// True while CalculateSchedulerValues runs; SetSchedulerValue does nothing while it is
        /// set.
        /// </summary>
        private bool lockLocationChange = false;

        /// <summary>
        /// Either recomputes times 2 to 5 from the user's times 1 and 6 (DawnToDawn manual), or
        /// rebuilds the full year table from sun positions; errors are logged and swallowed.
        /// </summary>
        private void CalculateSchedulerValues()
        {
            try
            {
                // Any SetSchedulerValue call made during the calculation, for example through a
                // property setter, is ignored.
                lockLocationChange = true;
                // Daylight-saving window boundaries in the current year, used for the one-hour
                // shift below.
                DateTime springStartTime = new DateTime(DateTime.Now.Year, 03, 31, 00, 00, 00);
                DateTime springEndTime = new DateTime(DateTime.Now.Year, 10, 26, 00, 00, 00);

                DateTime sunRiseDateTime = new DateTime();
                DateTime sunSetDateTime = new DateTime();

                DateTime time2 = DateTime.MinValue;
                DateTime time3 = DateTime.MinValue;
                DateTime time4 = DateTime.MinValue;
                DateTime time5 = DateTime.MinValue;


                TimeSpan product1and3 = new TimeSpan();
                TimeSpan product3and4 = new TimeSpan();
                TimeSpan product4and5 = new TimeSpan();


                // The feature's reference schedule gives the spacing of the inner steps: E3−E2,
                // E4−E3 and E5−E4 become the fixed gaps passed to the calculation.
                TimeValue astroBasedReferenceScheduleTime = _astroDimFeature.GetAstroBasedReferenceScheduleTime();
                product1and3 = astroBasedReferenceScheduleTime.Element3.Subtract(astroBasedReferenceScheduleTime.Element2);
                product3and4 = astroBasedReferenceScheduleTime.Element4.Subtract(astroBasedReferenceScheduleTime.Element3);
                product4and5 = astroBasedReferenceScheduleTime.Element5.Subtract(astroBasedReferenceScheduleTime.Element4);

                // These durations and the fade curve times stay zero-length here when passed to
                // CalculateScheduleValues.
                TimeSpan sunSetDuration = new TimeSpan();
                TimeSpan sunRiseDuration = new TimeSpan();

                TimeSpan fadeOnSwitchCurveTime = new TimeSpan();
                TimeSpan fadeOffSwitchCurveTime = new TimeSpan();

                // Reads scheduleModeSelectedItem without a null check; if no mode was selected,
                // the exception is caught and logged below.
                if (scheduleModeSelectedItem.SType == ScheduleType.Manual && _astroDimFeature.AstroDimMode == AstroDimMode.DawnToDawn)
                {
                    DateTime tempAstroBasedDate = new DateTime(DateTime.Now.Year, AstroBasedDate.Month, AstroBasedDate.Day);
                    // The midpoint of the night is taken from the user's times; for example, 18:00
                    // and 06:00 the next day give a 12-hour span and a midpoint of 00:00.
                    var oldDimEndTime = scheduleTime.Element6.Subtract(scheduleTime.Element1);
                    DateTime midDateTime = scheduleTime.Element1.Add(new TimeSpan(oldDimEndTime.Ticks / 2));

                    // DimStartTime is truncated to whole minutes.
                    TimeSpan dimStartTime = new TimeSpan(0, (int)_astroDimFeature.DimStartTime, 0);

                    AstroBasedUtils.CalculateScheduleValues(tempAstroBasedDate, true, scheduleTime.Element1,
                        scheduleTime.Element6, sunSetDuration, sunRiseDuration, fadeOnSwitchCurveTime, fadeOffSwitchCurveTime,midDateTime,
                        product1and3, product3and4, product4and5, dimStartTime,
                        out time2, out time3, out time4, out time5);

                    
                    // The inner times are written with UpdateTime detached, so they bypass
                    // ValidateScheduleTime.
                    ScheduleTime.Changed -= new EventHandler<int>(UpdateTime);
                    ScheduleTime.Element2 = time2;
                    ScheduleTime.Element3 = time3;
                    ScheduleTime.Element4 = time4;
                    ScheduleTime.Element5 = time5;
                    ScheduleTime.Changed += new EventHandler<int>(UpdateTime);

                    // Validates the manual times directly; the midpoint argument is the fixed
                    // 12.00, and no table entry is built or stored.
                    ValidateScheduleOutputValues(new AstroSchedules(
                        tempAstroBasedDate, 
                        tempAstroBasedDate.DayToDouble(), 
                        12.00, 
                        scheduleTime.Element1,
                        scheduleTime.Element6,
                        scheduleTime.Element2,
                        scheduleTime.Element3,
                        scheduleTime.Element4, 
                        scheduleTime.Element5,
                        false));

                    // Marks that manual inner times exist, so SetSchedulerValue can validate them
                    // instead of looking up the table.
                    loopCount++;
                }
                else
                {
                    // A new list replaces the old one, so any lock held on the previous instance
                    // in SetSchedulerValue does not cover this one.
                    schedulerList = new List<AstroSchedules>();
                    foreach (DateTime day in AstroBasedUtils.GetDateListOfYear(DateTime.Now.Year))
                    {
                        // Same output order as in SetSunLocation: sunRiseDateTime gets the evening
                        // time of this day and sunSetDateTime the next morning's time.
                        SetSunLocation(day, out sunRiseDateTime, out sunSetDateTime);
                        TimeSpan sunSetTimeDifference = sunSetDateTime.Subtract(sunRiseDateTime);
                        // The midpoint lies halfway from the evening time to the morning time.
                        DateTime midDateTimeValue = sunRiseDateTime.Add(new TimeSpan(sunSetTimeDifference.Ticks / 2));

                        TimeSpan dimStartTime = new TimeSpan(0, (int)_astroDimFeature.DimStartTime, 0);

                        AstroBasedUtils.CalculateScheduleValues(day, true, sunRiseDateTime, sunSetDateTime, sunSetDuration,
                            sunRiseDuration, fadeOnSwitchCurveTime, fadeOffSwitchCurveTime, midDateTimeValue, product1and3, product3and4, product4and5,
                            dimStartTime, out time2, out time3, out time4, out time5);

                        // The shift is applied after CalculateScheduleValues, so all six times
                        // move together by one hour.
                        if (IsDaylightSavingEnabled)
                        {
                            // Negative latitude shifts days outside the window; non-negative
                            // latitude shifts days strictly inside it.
                            if (_astroDimFeature.Location.LatitudeValue < 0)
                            {
                                // A day equal to either boundary instant is shifted in neither
                                // hemisphere, because both comparisons are strict.
                                if (day.CompareTo(springStartTime) < 0 || springEndTime.CompareTo(day) < 0)
                                {
                                    sunRiseDateTime = sunRiseDateTime.AddHours(1);
                                    time2 = time2.AddHours(1);
                                    time3 = time3.AddHours(1);
                                    time4 = time4.AddHours(1);
                                    time5 = time5.AddHours(1);
                                    sunSetDateTime = sunSetDateTime.AddHours(1);
                                }
                            }
                            else if (_astroDimFeature.Location.LatitudeValue >= 0 && day.CompareTo(springStartTime) > 0 && springEndTime.CompareTo(day) > 0)
                            {
                                sunRiseDateTime = sunRiseDateTime.AddHours(1);
                                time2 = time2.AddHours(1);
                                time3 = time3.AddHours(1);
                                time4 = time4.AddHours(1);
                                time5 = time5.AddHours(1);
                                sunSetDateTime = sunSetDateTime.AddHours(1);                                
                            }
                        }

                        // The stored midpoint is the average of the ADTimeToDouble values of the
                        // shifted evening and morning times.
                        double selectedMidTime = (sunRiseDateTime.ADTimeToDouble() +
                            sunSetDateTime.ADTimeToDouble()) / 2;

                        // The evening time goes in the position SetSchedulerValue later reads as
                        // DTScheduleSunSet (Element1), and the morning time in DTScheduleSunRise
                        // (Element6).
                        schedulerList.Add(new AstroSchedules(day, day.DayToDouble(), selectedMidTime
                                , sunRiseDateTime, sunSetDateTime, time2, time3, time4, time5, false));
                    }
                }
                // Raised in both branches, so the view refreshes ScheduleTime after each
                // calculation.
                OnPropertyChanged(nameof(ScheduleTime));
            }
            catch (System.Exception ex)
            {
                Logger.Exception("AstroDim CalculateSchedulerValues", ex);
            }
            // Placed after the try/catch, so the flag is cleared even after a logged exception.
            lockLocationChange = false;
        }

        /// <summary>
        /// Fills ScheduleTime for the given day and month, or revalidates manual times, then
        /// updates the IsValid flags; ignored during CalculateSchedulerValues.
        /// </summary>
        private void SetSchedulerValue(int day, int month)
        {
            if (!lockLocationChange)
            {
                try
                {
                    // The manual path ignores the day and month arguments and uses AstroBasedDate
                    // and the current ScheduleTime values.
                    if (IsManualMode && loopCount > 0)
                    {
                        DateTime selectedDate = new DateTime(DateTime.Now.Year, AstroBasedDate.Month, AstroBasedDate.Day, 0, 0, 0);
                        ValidateScheduleOutputValues(new AstroSchedules(
                        selectedDate,
                        selectedDate.DayToDouble(),
                        12.00,
                        ScheduleTime.Element1,
                        ScheduleTime.Element6,
                        ScheduleTime.Element2,
                        ScheduleTime.Element3,
                        ScheduleTime.Element4,
                        ScheduleTime.Element5,
                        false));
                    }
                    else
                    {
                        // A zero or negative day or month skips the lookup entirely.
                        if (day > 0 && month > 0)
                        {
                            // The lookup uses exact DateTime equality, so it matches table entries
                            // whose AstroDate equals this midnight value of the current year.
                            DateTime selectedDate = new DateTime(DateTime.Now.Year, month, day);
                            if (SchedulerList.Count > 0)
                            {
                                // The Count check above has already created the list through the
                                // getter if it was null, so the lock object is not null.
                                lock (schedulerList)
                                {
                                    // Takes the first entry with that date; when none matches,
                                    // ScheduleTime keeps its values.
                                    var selSchedulesValue = SchedulerList.Where(x => x.AstroDate == selectedDate).Select(x => x).FirstOrDefault();
                                    if (null != selSchedulesValue)
                                    {
                                        DefaultSunSetValue = selSchedulesValue.DTScheduleSunSet;

                                        // All six elements are replaced with UpdateTime detached,
                                        // so table values are not filtered by
                                        // ValidateScheduleTime.
                                        ScheduleTime.Changed -= new System.EventHandler<int>(UpdateTime);
                                        {
                                            scheduleTime.Element1 = selSchedulesValue.DTScheduleSunSet;
                                            scheduleTime.Element2 = selSchedulesValue.DTScheduleTimeSR2;
                                            scheduleTime.Element3 = selSchedulesValue.DTScheduleTimeSR3;
                                            scheduleTime.Element4 = selSchedulesValue.DTScheduleTimeSR4;
                                            scheduleTime.Element5 = selSchedulesValue.DTScheduleTimeSR5;
                                            scheduleTime.Element6 = selSchedulesValue.DTScheduleSunRise;
                                        }
                                        ScheduleTime.Changed += new System.EventHandler<int>(UpdateTime);
                                    }

                                    // Notification and validation run after the lookup, whether or
                                    // not an entry was found.
                                    OnPropertyChanged(nameof(ScheduleTime));
                                    ValidateScheduleOutputValues(selSchedulesValue);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Exception("AstroDim SetSchedulerValue", ex);
                }
            }
        }

        /// <summary>
        /// Read-through to the feature's level object; the IsValid flags set during validation and
        /// the Changed subscription both act on that shared object.
        /// </summary>
        public OutputLevel ScheduleOutputLevel
        {
            get
            {
                return _astroDimFeature.DimmingLevels;
            }
        }

        public bool barsEnabled { get; set; }

        /// <summary>
        /// Same gating as the other edit flags: the stored value counts only while IsEditable is
        /// true.
        /// </summary>
        public bool BarsEnabled 
        { 
            get { return barsEnabled && IsEditable; }
            set
            {
                barsEnabled = value;
            }
        }



        /// <summary>
        /// Returns zero DateTime values unless the sun lookup yields both results; the first out is
        /// built from the Set time on dateTime, the second from the Rise time on the next day.
        /// </summary>
        public void SetSunLocation(DateTime dateTime, out DateTime sunSet, out DateTime sunRise)
        {
            sunSet = new DateTime();
            sunRise = new DateTime();

            SunDawn sunSetValue;
            SunDawn sunRiseValue;

            // Offset, latitude and longitude all come from the feature's current Location.
            AstroBasedUtils.GetSunLocation(dateTime, out sunSetValue, out sunRiseValue,
                _astroDimFeature.Location.Offset, _astroDimFeature.Location.LatitudeValue,
                _astroDimFeature.Location.LongitudeValue);

            // Both results must be present, although both times are then read from sunSetValue.
            if (null != sunSetValue && null != sunRiseValue)
            {
                sunSet = AstroBasedUtils.DoubleTimeToDate(dateTime, sunSetValue.Set);

                // Moves to the next calendar day, so the morning time falls after the evening
                // time.
                dateTime = dateTime.AddDays(1);

                sunRise = AstroBasedUtils.DoubleTimeToDate(dateTime, sunSetValue.Rise);
            }
        }

        /// <summary>
        /// Turns the summed per-night fractions into a yearly percentage; an empty table gives 0.
        /// </summary>
        private decimal CalculateSaving()
        {
            decimal retVal = 0m;
            // Element1 is the level at switch-on and Element2 to Element5 are the later dim
            // levels, matching the five night segments.
            if (null != SchedulerList && SchedulerList.Count > 0)
            {
                retVal = System.Convert.ToDecimal(CalculateSavings(ScheduleOutputLevel.Element1, ScheduleOutputLevel.Element2,
                ScheduleOutputLevel.Element3, ScheduleOutputLevel.Element4, ScheduleOutputLevel.Element5));
            }

            // Rounded to two decimals, scaled by 100/365 and truncated; for example, 91.25 nights
            // saved becomes 25, and the uniform shortcut with level 60 gives 146.4 and then 40.
            return decimal.Truncate(decimal.Round(retVal, 2) * 100 / 365);
        }

        /// <summary>
        /// Sums, over every table entry, the share of that night's full-power energy saved; each
        /// entry contributes between 0 and 1 when levels are in the 0 to 100 range.
        /// </summary>
        private double CalculateSavings(double onLevel, double dimLevel1, double dimLevel2, double dimLevel3, double dimLevel4)
        {
            double retVal = 0;

            // When all five levels are equal, the table is not walked and the result is 366 × (100
            // − level) / 100.
            if (dimLevel4 == dimLevel1 && onLevel == dimLevel1 && dimLevel1 == dimLevel2 && dimLevel2 == dimLevel3 && dimLevel4 == dimLevel3)
            {
                return (366 * (100 - onLevel) / 100);
            }

            // Each entry covers the night from the evening time (DTScheduleSunSet) to the morning
            // time (DTScheduleSunRise).
            for (int index = 0; index < SchedulerList.Count; index++)
            {
                var time2 = SchedulerList[index].DTScheduleTimeSR2;
                var time3 = SchedulerList[index].DTScheduleTimeSR3;
                var time4 = SchedulerList[index].DTScheduleTimeSR4;
                var time5 = SchedulerList[index].DTScheduleTimeSR5;
                var sundown = SchedulerList[index].DTScheduleSunSet;
                var sundawn = SchedulerList[index].DTScheduleSunRise;

                // Inner times at or before the evening time are moved to it, so any segment before
                // switch-on has zero length.
                if (SchedulerList[index].DTScheduleSunSet >= SchedulerList[index].DTScheduleTimeSR2)
                {
                    time2 = SchedulerList[index].DTScheduleSunSet;
                }
                if (SchedulerList[index].DTScheduleSunSet >= SchedulerList[index].DTScheduleTimeSR3)
                {
                    time3 = SchedulerList[index].DTScheduleSunSet;
                }
                if (SchedulerList[index].DTScheduleSunSet >= SchedulerList[index].DTScheduleTimeSR4)
                {
                    time4 = SchedulerList[index].DTScheduleSunSet;
                }
                if (SchedulerList[index].DTScheduleSunSet >= SchedulerList[index].DTScheduleTimeSR5)
                {
                    time5 = SchedulerList[index].DTScheduleSunSet;
                }

                // Inner times at or after the morning time are moved to it, so no segment extends
                // past the end of the night.
                if (SchedulerList[index].DTScheduleSunRise <= SchedulerList[index].DTScheduleTimeSR5)
                {
                    time5 = SchedulerList[index].DTScheduleSunRise;
                }
                if (SchedulerList[index].DTScheduleSunRise <= SchedulerList[index].DTScheduleTimeSR4)
                {
                    time4 = SchedulerList[index].DTScheduleSunRise;
                }
                if (SchedulerList[index].DTScheduleSunRise <= SchedulerList[index].DTScheduleTimeSR3)
                {
                    time3 = SchedulerList[index].DTScheduleSunRise;
                }
                if (SchedulerList[index].DTScheduleSunRise <= SchedulerList[index].DTScheduleTimeSR2)
                {
                    time2 = SchedulerList[index].DTScheduleSunRise;
                }

                // Five segments: evening to time2 at onLevel, time2 to time3 at dimLevel1, and so
                // on, up to time5 to morning at dimLevel4.
                double product1 = AstroBasedUtils.GetTimeInDoubleValue(time2.Subtract(sundown));
                double product2 = AstroBasedUtils.GetTimeInDoubleValue(time3.Subtract(time2));
                double product3 = AstroBasedUtils.GetTimeInDoubleValue(time4.Subtract(time3));
                double product4 = AstroBasedUtils.GetTimeInDoubleValue(time5.Subtract(time4));
                double product5 = AstroBasedUtils.GetTimeInDoubleValue(sundawn.Subtract(time5));

                // The whole night length is the denominator, which makes each entry a fraction of
                // the night.
                double phws = AstroBasedUtils.GetTimeInDoubleValue(sundawn.Subtract(sundown));

                // Example: with two equal halves at levels 100 and 50 (each length h), the entry
                // adds (0·h + 50·h)/(2h·100) = 0.25.
                retVal += ((100 - onLevel) * product1 + (100 - dimLevel1) * product2 + (100 - dimLevel2) * product3 +
                    (100 - dimLevel3) * product4 + (100 - dimLevel4) * product5) / (phws * 100);
            }

            return retVal;
        }

        /// <summary>
        /// Builds the six checked boundary values, then turns their error ids into the five IsValid
        /// flags.
        /// </summary>
        private void ValidateScheduleOutputValues(AstroSchedules selSchedulesValue)
        {
            var errorObjects = InitErrorValidationObjects(selSchedulesValue);

            ValidateErrorObjects(errorObjects);
        }

        /// <summary>
        /// Bar k lies between boundaries k−1 and k, so its flag is cleared when boundary k−1 has an
        /// after-side error or boundary k has a before-side error; entries 0 and 5 are never
        /// checked.
        /// </summary>
        private void ValidateErrorObjects(List<ErrorValidationValue> list)
        {
            for (int index = 1; index <= 5; index++)
            {
                switch (index)
                {
                    // Bar 1 has the fixed evening boundary on its left, so only before-side errors
                    // of boundary 1 count.
                    case 1:
                        if (list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterMidnight ||
                            list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterOn ||
                            list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeOn ||
                            list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeDim1 ||
                            list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeOn)
                        {
                            ScheduleOutputLevel.IsValid1 = false;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid1 = true;
                        }
                        break;

                    // Bars 2 to 4 check the after-side errors of the previous boundary and the
                    // before-side errors of the next one.
                    case 2:
                        if (list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchAfterDimDawn ||
                            list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterDim1 ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterMidnight ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterOn ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeOn ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeDim1 ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeOn ||
                            list[1].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeDimDawn)
                        {
                            ScheduleOutputLevel.IsValid2 = false;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid2 = true;
                        }
                        break;

                    case 3:
                        if (list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchAfterDimDawn ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterDim1 ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterMidnight ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterOn ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeOn ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeDim1 ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeOn ||
                            list[2].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeDimDawn)
                        {
                            ScheduleOutputLevel.IsValid3 = false;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid3 = true;
                        }
                        break;

                    case 4:
                        if (list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchAfterDimDawn ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterDim1 ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterMidnight ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterOn ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeOn ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeDim1 ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeOn ||
                            list[3].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeDimDawn)
                        {
                            ScheduleOutputLevel.IsValid4 = false;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid4 = true;
                        }
                        break;
                    // Bar 5 has the fixed morning boundary on its right, so only after-side errors
                    // of boundary 4 count.
                    case 5:
                        if (list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchAfterDimDawn ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterDim1 ||
                            list[4].ErrorId == (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeDimDawn)
                        {
                            ScheduleOutputLevel.IsValid5 = false;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid5 = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns six entries in time order (evening, time2 to time5, morning); only in DawnToDawn
        /// mode are the error ids of entries 1 to 4 assigned.
        /// </summary>
        private List<ErrorValidationValue> InitErrorValidationObjects(AstroSchedules selSchedulesValue)
        {
            // DawnToDawn uses the ADTimeToDouble scale and an AM/PM flag; the other mode uses
            // TimeToDouble and marks every value as the same day.
            var isSunRiseToSunSet = _astroDimFeature.AstroDimMode == AstroDimMode.DawnToDawn;

            var errorValidationObjects = new List<ErrorValidationValue>();
            // The evening entry has OutputLevel 0; each later entry carries the level that applies
            // from that time, Element1 to Element5.
            if (isSunRiseToSunSet)
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleSunSet,
                    OutputLevel = 0,
                    OperatingTime = selSchedulesValue.DTScheduleSunSet.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleSunSet.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleSunSet.ToString("tt", System.Globalization.CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleSunSet,
                    OutputLevel = 0,
                    OperatingTime = selSchedulesValue.DTScheduleSunSet.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleSunSet.TimeToDouble(),
                    IsTodaysValue = true
                });
            }

            if (isSunRiseToSunSet)
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR2,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element1),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR2.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR2.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR2.ToString("tt", System.Globalization.CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR2,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element1),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR2.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR2.TimeToDouble(),
                    IsTodaysValue = true
                });
            }

            if (isSunRiseToSunSet)
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR3,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element2),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR3.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR3.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR3.ToString("tt", System.Globalization.CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR3,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element2),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR3.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR3.TimeToDouble(),
                    IsTodaysValue = true
                });
            }

            if (isSunRiseToSunSet)
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR4,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element3),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR4.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR4.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR4.ToString("tt", System.Globalization.CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR4,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element3),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR4.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR4.TimeToDouble(),
                    IsTodaysValue = true
                });
            }

            if (isSunRiseToSunSet)
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR5,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element4),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR5.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR5.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR5.ToString("tt", System.Globalization.CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleTimeSR5,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element4),
                    OperatingTime = selSchedulesValue.DTScheduleTimeSR5.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleTimeSR5.TimeToDouble(),
                    IsTodaysValue = true
                });
            }

            if (isSunRiseToSunSet)
            {
                errorValidationObjects.Add(new ErrorValidationValue
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleSunRise,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element5),
                    OperatingTime = selSchedulesValue.DTScheduleSunRise.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleSunRise.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleSunRise.ToString("tt", System.Globalization.CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationObjects.Add(new ErrorValidationValue()
                {
                    ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk,
                    Value = selSchedulesValue.DTScheduleSunRise,
                    OutputLevel = System.Convert.ToDouble(ScheduleOutputLevel.Element5),
                    OperatingTime = selSchedulesValue.DTScheduleSunRise.TimeToDouble(),
                    ScaleValueOfTime = selSchedulesValue.DTScheduleSunRise.TimeToDouble(),
                    IsTodaysValue = true
                });
            }

            // Fade times come from the constant key/value lists, matched on the feature's selected
            // fade keys.
            double fadeOnSwitchCurveTime = AstroBasedUtils.AstroFadeTimeToDouble(ConstantListValues.Instance.AstroDimSwitchOnRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOnFadeTime).Value);
            double fadeOffSwitchCurveTime = AstroBasedUtils.AstroFadeTimeToDouble(ConstantListValues.Instance.AstroDimSwitchOffRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOffFadeTime).Value);

            // In any other mode all entries keep the Ok id, so ValidateErrorObjects marks every
            // bar valid.
            if (isSunRiseToSunSet)
            {
                // Only the four inner times are checked; index − 1 and index + 1 stay within 0 to
                // 5.
                for (int index = 1; index <= 4; index++)
                {
                    // Rules are tested in order and the first match sets the id; a PM value whose
                    // OperatingTime is below 12 comes first.
                    if (errorValidationObjects[index].IsTodaysValue && errorValidationObjects[index].OperatingTime < 12)
                    {
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterMidnight;
                    }
                    else if (errorValidationObjects[index].IsTodaysValue == errorValidationObjects[0].IsTodaysValue && errorValidationObjects[index].ScaleValueOfTime <= errorValidationObjects[0].ScaleValueOfTime)
                    {
                        // Same AM/PM half as the evening entry, but scaled at or before it.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterOn;
                    }
                    else if (!errorValidationObjects[index].IsTodaysValue && errorValidationObjects[index].OperatingTime >= 12)
                    {
                        // An AM value whose OperatingTime is 12 or more.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchAfterDimDawn;
                    }
                    else if (errorValidationObjects[index].IsTodaysValue == errorValidationObjects[5].IsTodaysValue && errorValidationObjects[index].ScaleValueOfTime > errorValidationObjects[5].ScaleValueOfTime)
                    {
                        // Same AM/PM half as the morning entry, but scaled after it.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchAfterDim1;
                    }
                    else if (errorValidationObjects[index].ScaleValueOfTime < errorValidationObjects[index - 1].ScaleValueOfTime && errorValidationObjects[index - 1].OperatingTime > errorValidationObjects[0].OperatingTime)
                    {
                        // Scaled earlier than the previous time, while the previous time's
                        // OperatingTime is later than the evening entry's.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeOn;
                    }
                    else if (errorValidationObjects[index].ScaleValueOfTime > errorValidationObjects[index + 1].ScaleValueOfTime && errorValidationObjects[index + 1].OperatingTime < errorValidationObjects[5].OperatingTime)
                    {
                        // Scaled later than the next time, while the next time's OperatingTime is
                        // earlier than the morning entry's.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchBeforeDim1;
                    }
                    else if (errorValidationObjects[index - 1].IsTodaysValue == errorValidationObjects[index].IsTodaysValue && errorValidationObjects[0].ScaleValueOfTime + fadeOnSwitchCurveTime >= errorValidationObjects[index].ScaleValueOfTime)
                    {
                        // Same half as the previous time and within the switch-on fade time after
                        // the evening entry.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeOn;
                    }
                    else if (errorValidationObjects[index].IsTodaysValue == errorValidationObjects[index + 1].IsTodaysValue && errorValidationObjects[index].ScaleValueOfTime >= errorValidationObjects[5].ScaleValueOfTime - fadeOffSwitchCurveTime)
                    {
                        // Same half as the next time and within the switch-off fade time before
                        // the morning entry.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIMidnightSwitchBeforeDimDawn;
                    }
                    else
                    {
                        // No rule matched, so the id is reset to Ok, which clears any earlier
                        // error on this entry.
                        errorValidationObjects[index].ErrorId = (int)ErrorValidationType.ErrorFeaturesUIOffSwitchOk;
                    }
                }
            }

            return errorValidationObjects;
        }

        /// <summary>
        /// One pickable schedule mode, pairing its display name with the type that
        /// ScheduleModeSelectedItem branches on.
        /// </summary>
        public class ScheduleMode
        {
            public ScheduleMode(string v, ScheduleType sunrise_Sunset)
            {
                Name = v;
                SType = sunrise_Sunset;
            }

            public string Name { get; set; }
            public ScheduleType SType { get; set; }
        }

        /// <summary>
        /// Manual selects the user-set times path; Sunrise_Sunset, and any other value, selects the
        /// sun-computed path.
        /// </summary>
        public enum ScheduleType
        {
            Sunrise_Sunset,
            Manual
        }

    }
}
