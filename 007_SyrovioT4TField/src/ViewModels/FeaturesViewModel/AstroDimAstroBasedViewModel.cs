/*
 * Drives the astro-based dimming screen, which shows one night's six schedule times and keeps them
 * consistent with the sun's position, the dimming levels and a set of validation flags. In
 * sunrise/sunset mode, CalculateSchedulerValues builds a schedule for every date of the current
 * year, and SetSchedulerValue copies the entry for the selected date into ScheduleTime. In manual
 * mode, times 1 and 6 come from the sun calculation or from the user, and times 2–5 are derived
 * from them for that single date. Every path ends in ValidateScheduleOutputValues, which sets the
 * IsValid flags on the feature's dimming levels. The lockLocationChange and loopCount fields,
 * together with unhooking UpdateTime before each write, control which of these steps run when a
 * change ripples through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.Utils;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.LocationService;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using System.Globalization;

namespace Syrovio.T4TField.ViewModels.FeaturesViewModel
{
    /// <summary>
    /// Gets its location, fade times, dim start and levels from the astro dim feature that is
    /// injected, and refreshes itself when location or feature change messages arrive.
    /// </summary>
    public class AstroDimAstroBasedViewModel : BaseFeatureViewModel
    {
        #region Private Variables
        /// <summary>
        /// Source of location, AstroDimMode, DimStartTime, fade keys and the DimmingLevels that
        /// ScheduleOutputLevel exposes.
        /// </summary>
        IAstroDimFeature _astroDimFeature;
        IDimmingModeData _dimmingFeature;
        IOperatingCurrentData _operatingCurrentFeature;
        /// <summary>
        /// Reset to 0 when manual mode is entered and incremented after each manual recalculation;
        /// once it is above 0, SetSchedulerValue re-validates the current manual times instead of
        /// overwriting them from the yearly list.
        /// </summary>
        int loopCount;
        /// <summary>
        /// True only while CalculateSchedulerValues runs, and cleared after its catch; while it is
        /// set, SetSchedulerValue does nothing, so a date lookup cannot run against a half-built
        /// schedule.
        /// </summary>
        bool lockLocationChange = false;
        /// <summary>
        /// Held in fields so that the messenger subscriptions stay alive until
        /// UnsubscribeToMessages disposes them.
        /// </summary>
        MvxSubscriptionToken _astroLocationToken, _astroDimUpdateToken;
        #endregion

        #region Properties
        //Schedule Mode Selection
        public List<ScheduleMode> ScheduleModeList { get; set; } =
            new List<ScheduleMode>()
            {
                    new ScheduleMode(AppResources.F_AstroDimSunriseSunset,ScheduleType.Sunrise_Sunset),
                    new ScheduleMode(AppResources.F_AstroDimManual,ScheduleType.Manual)
            };
        //BarGraph
        private TFTBackend.DataModel.Feature.Contracts.TimeValue scheduleTime;
        /// <summary>
        /// Six schedule times indexed 1 to 6: element 1 is the sunset side, element 6 the sunrise
        /// side, and elements 2–5 are the dimming steps in between. Edits raise Changed with the
        /// index, which UpdateTime handles.
        /// </summary>
        public TFTBackend.DataModel.Feature.Contracts.TimeValue ScheduleTime
        {
            get
            {
                return scheduleTime;
            }
            set
            {
                scheduleTime = value;
                // Removing before adding leaves exactly one UpdateTime handler on the new object,
                // even when the same instance is assigned again.
                scheduleTime.Changed -= UpdateTime;
                scheduleTime.Changed += UpdateTime;
                RaisePropertyChanged(() => ScheduleTime);
            }
        }
        public bool isTimeEnabled { get; set; } = false;
        /// <summary>
        /// Times 2–5 can be edited only when this flag is set and the base view model reports the
        /// screen as editable.
        /// </summary>
        public bool IsTimeEnabled
        {
            get
            {
                return isTimeEnabled && IsEditable;
            }
            set
            {
                isTimeEnabled = value;
            }
        }
        public bool isTime1and6Enabled { get; set; } = false;
        /// <summary>
        /// Governs editing of times 1 and 6; both set-mode helpers tie it to IsManualMode, so it is
        /// true only in manual mode.
        /// </summary>
        public bool IsTime1and6Enabled
        {
            get
            {
                return isTime1and6Enabled && IsEditable;
            }
            set
            {
                isTime1and6Enabled = value;
            }
        }
        //Date
        private DateTime astroBasedDate = new DateTime(DateTime.Now.Year, 12, 21);
        /// <summary>
        /// Defaults to 21 December of the current year. Setting it looks up that date's schedule,
        /// unless manual mode has already run or a recalculation is in progress.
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
        public DateTime DefaultSunRiseValue { get; set; }
        public DateTime DefaultSunSetValue { get; set; }

        //Daylight saving
        private bool isDaylightSavingEnabled = false;
        /// <summary>
        /// The getter also requires IsEditable, so CalculateSchedulerValues, which reads this
        /// getter, applies no hour shift on a screen that is not editable. The setter rebuilds the
        /// whole schedule.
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
                UpdateScheduleValues();
                RaisePropertyChanged(() => IsDaylightSavingEnabled);
            }
        }

        /// <summary>
        /// Formats the yearly saving percentage from CalculateSaving into a resource string. It is
        /// recalculated on every read and refreshed through UpdateEnergySaving and
        /// UpdateScheduleValues.
        /// </summary>
        public string CalculateDayLightSaving
        {
            get
            {
                var output = string.Format(AppResources.F_AstroDimAstroBasedEnergySaving, CalculateSaving());
                return output;
            }
        }

        //Manual Schedule Mode
        public bool isManualMode { get; set; } = false;
        /// <summary>
        /// The setter also raises IsToBeHidden, because that property is computed from this one.
        /// </summary>
        public bool IsManualMode
        {
            get
            {
                return isManualMode;
            }
            set
            {
                isManualMode = value;
                RaisePropertyChanged(() => IsManualMode);
                RaisePropertyChanged(() => IsToBeHidden);
            }
        }

        public bool isToBeHidden { get; set; } = false;

        /// <summary>
        /// Computed from IsManualMode and IsEditable; the stored isToBeHidden value is never read
        /// by the getter.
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

        List<AstroSchedules> schedulerList;
        /// <summary>
        /// Never returns null: a missing list is replaced by an empty one on first read.
        /// CalculateSchedulerValues sets the backing field directly, so rebuilding the list raises
        /// no change notification for this property.
        /// </summary>
        public List<AstroSchedules> SchedulerList
        {
            get
            {
                if (schedulerList == null)
                {
                    schedulerList = new List<AstroSchedules>();
                }
                return schedulerList;
            }
            set
            {
                schedulerList = value;
                RaisePropertyChanged(() => SchedulerList);
            }
        }
        public int ScheduleModeSelectedIndex { get; set; }
        ScheduleMode scheduleModeSelectedItem;
        /// <summary>
        /// Choosing a mode recalculates the schedule right away. The value must not be null,
        /// because its SType is read at once and again in CalculateSchedulerValues.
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
                if (scheduleModeSelectedItem.SType == ScheduleType.Manual)
                {
                    SetManualScheduleTime();
                }
                else
                {
                    SetSunsetSunriseScheduleTime();
                }
                RaisePropertyChanged(() => IsManualMode);
            }
        }

        /// <summary>
        /// Leaves manual mode, rebuilds the yearly list, then shows the entry for AstroBasedDate.
        /// Times 1 and 6 are locked again because IsManualMode is now false.
        /// </summary>
        private void SetSunsetSunriseScheduleTime()
        {
            Logger.Trace(string.Format("User Input: Feature = {0}, Property = {1}, SetValue = {2}", Title, "IsManual", false));
            IsManualMode = false;
            CalculateSchedulerValues();
            SetSchedulerValue(AstroBasedDate.Day, AstroBasedDate.Month);
            IsTime1and6Enabled = IsManualMode;
            RaisePropertyChanged(() => IsTime1and6Enabled);
        }

        /// <summary>
        /// Seeds manual mode with the computed sunset (time 1) and next-morning sunrise (time 6)
        /// for the selected day of the current year. It then derives times 2–5 from them and
        /// unlocks times 1 and 6 for editing.
        /// </summary>
        private void SetManualScheduleTime()
        {
            Logger.Trace(string.Format("User Input: Feature = {0}, Property = {1}, SetValue = {2}", Title, "IsManual", true));
            IsManualMode = true;
            DateTime sStartTime, sSunRise, sSunSet;
            // Clearing the counter first makes a date change go back to the lookup path until the
            // recalculation below has completed once.
            loopCount = 0;
            sStartTime = new DateTime(DateTime.Now.Year, AstroBasedDate.Month, AstroBasedDate.Day);
            SetSunLocation(sStartTime, out sSunSet, out sSunRise);
            // Unhooked so that writing elements 1 and 6 does not run UpdateTime, which would
            // validate and recalculate after each single write.
            scheduleTime.Changed -= UpdateTime;
            scheduleTime.Element1 = DefaultSunSetValue = sSunSet;
            scheduleTime.Element6 = DefaultSunRiseValue = sSunRise;
            scheduleTime.Changed += UpdateTime;
            CalculateSchedulerValues();
            //Time 1 and 6 will enable only in manual mode
            IsTime1and6Enabled = IsManualMode;
            RaisePropertyChanged(() => IsTime1and6Enabled);
            RaisePropertyChanged(() => ScheduleTime);
        }

        /// <summary>
        /// Produces schedule times in one of two ways. In manual astro-based mode, it derives
        /// elements 2–5 of ScheduleTime from the current elements 1 and 6. Otherwise, it rebuilds
        /// SchedulerList with one entry per date of the year. Any exception is logged and leaves
        /// the values as they were.
        /// </summary>
        private void CalculateSchedulerValues()
        {
            try
            {
                // Blocks SetSchedulerValue until the flag is cleared at the end, including after a
                // logged exception.
                lockLocationChange = true;
                // Fixed 31 March and 26 October boundaries in the current year, used for the
                // one-hour shift below. Both are compared strictly, so a date equal to either one
                // is not shifted.
                var startDSTDate = new DateTime(DateTime.Now.Year, 3, 31, 0, 0, 0);
                var endDSTDate = new DateTime(DateTime.Now.Year, 10, 26, 0, 0, 0);
                DateTime sSunSet = default(DateTime);
                DateTime sSunRise = default(DateTime);
                DateTime Time2, Time3, Time4, Time5;
                Time2 = Time3 = Time4 = Time5 = DateTime.MinValue;
                var timeFadeFromSunSetToTime2 = TimeSpan.Zero;
                var timeFadeFromTime2ToTime3 = TimeSpan.Zero;
                var timeFadeFromTime3ToTime4 = TimeSpan.Zero;

                // Only the gaps between reference elements 2→3, 3→4 and 4→5 are taken from the
                // reference schedule. The four reverse fade spans below stay zero on every call.
                var referenceTime = _astroDimFeature.GetAstroBasedReferenceScheduleTime();
                timeFadeFromSunSetToTime2 = referenceTime.Element3.Subtract(referenceTime.Element2);
                timeFadeFromTime2ToTime3 = referenceTime.Element4.Subtract(referenceTime.Element3);
                timeFadeFromTime3ToTime4 = referenceTime.Element5.Subtract(referenceTime.Element4);

                var timeFadeFromTime5ToTime4 = TimeSpan.Zero;
                var timeFadeFromTime4ToTime3 = TimeSpan.Zero;
                var timeFadeFromTime3ToTime2 = TimeSpan.Zero;
                var timeFadeFromTime2ToSunRise = TimeSpan.Zero;

                // The manual path is used only while the feature itself is in AstroBased mode.
                // Manual selection in any other feature mode falls through to the yearly list.
                if (scheduleModeSelectedItem.SType == ScheduleType.Manual && _astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
                {
                    var startDate = new DateTime(DateTime.Now.Year, AstroBasedDate.Month, AstroBasedDate.Day);
                    // Night length from time 1 to time 6. Half of it added to time 1 gives the
                    // planned midpoint. Example: 18:00 and 06:00 next day give 12 h, so the
                    // midpoint is 00:00.
                    var value3 = scheduleTime.Element6.Subtract(scheduleTime.Element1);
                    var startOfDimmingFadeTime = scheduleTime.Element1.Add(new TimeSpan((value3.Ticks / 2)));
                    TimeSpan timeFromSunSetToStartOfDimming = new TimeSpan();
                    // DimStartTime is truncated to whole minutes; for example, 90.7 becomes a
                    // 90-minute span after sunset.
                    timeFromSunSetToStartOfDimming = new TimeSpan(0, (int)_astroDimFeature.DimStartTime, 0);
                    AstroBasedUtils.CalculateScheduleValues(startDate,
                                              true, scheduleTime.Element1, scheduleTime.Element6,
                                              timeFadeFromTime5ToTime4, timeFadeFromTime4ToTime3,
                                              timeFadeFromTime3ToTime2, timeFadeFromTime2ToSunRise,
                                              startOfDimmingFadeTime, timeFadeFromSunSetToTime2,
                                              timeFadeFromTime2ToTime3,
                                              timeFadeFromTime3ToTime4,
                                              timeFromSunSetToStartOfDimming,
                                              out sSunSet,
                                              out sSunRise,
                                              out Time4,
                                              out Time5);
                    // The four outputs are written to elements 2–5 in order: the first two outs
                    // are times 2 and 3, whatever their local names say. The handler is off so
                    // that these writes do not re-enter UpdateTime.
                    scheduleTime.Changed -= UpdateTime;
                    scheduleTime.Element2 = sSunSet;
                    scheduleTime.Element3 = sSunRise;
                    scheduleTime.Element4 = Time4;
                    scheduleTime.Element5 = Time5;
                    scheduleTime.Changed += UpdateTime;
                    // The manual schedule is validated directly. The value 12 fills the mean slot
                    // that the yearly entries compute from sunset and sunrise.
                    ValidateScheduleOutputValues(new AstroSchedules(startDate, startDate.DayToDouble(), 12, scheduleTime.Element1, scheduleTime.Element6, scheduleTime.Element2, scheduleTime.Element3, scheduleTime.Element4, scheduleTime.Element5, false));
                    loopCount++;
                }
                else
                {
                    // Replaces the list with a fresh one instead of clearing it. Entries are then
                    // added through the SchedulerList getter, which returns this new list.
                    schedulerList = new List<AstroSchedules>();
                    var tempList = AstroBasedUtils.GetDateListOfYear(DateTime.Now.Year);
                    foreach (var dateTime in tempList)
                    {
                        SetSunLocation(dateTime, out sSunSet, out sSunRise);
                        // The planned midpoint is sunset plus half the night, the same rule the
                        // manual path uses. Example: sunset 17:00 and sunrise 07:00 give 14 h, so
                        // the midpoint is 00:00.
                        var sunRiseSunSetFade = sSunRise.Subtract(sSunSet);
                        var plannedSunSet = sSunSet.Add(new TimeSpan(sunRiseSunSetFade.Ticks / 2));
                        TimeSpan timeFromSunSetToStartOfDimming = new TimeSpan();
                        timeFromSunSetToStartOfDimming = new TimeSpan(0, (int)_astroDimFeature.DimStartTime, 0);
                        AstroBasedUtils.CalculateScheduleValues(dateTime,
                                                  true, sSunSet, sSunRise,
                                                  timeFadeFromTime5ToTime4, timeFadeFromTime4ToTime3,
                                                  timeFadeFromTime3ToTime2, timeFadeFromTime2ToSunRise,
                                                  plannedSunSet, timeFadeFromSunSetToTime2,
                                                  timeFadeFromTime2ToTime3,
                                                  timeFadeFromTime3ToTime4,
                                                  timeFromSunSetToStartOfDimming,
                                                  out Time2,
                                                  out Time3,
                                                  out Time4,
                                                  out Time5);

                        // When the flag is on, each entry is shifted by one hour: for negative
                        // latitudes on dates outside the 31 March to 26 October window, and for
                        // zero or positive latitudes on dates strictly inside it. Times 2–5 are
                        // computed before the shift, and all six move together.
                        if (IsDaylightSavingEnabled)
                        {
                            if (_astroDimFeature.Location.LatitudeValue < 0 && (dateTime.CompareTo(startDSTDate) < 0 || dateTime.CompareTo(endDSTDate) > 0))
                            {
                                sSunSet = sSunSet.AddHours(1);
                                Time2 = Time2.AddHours(1);
                                Time3 = Time3.AddHours(1);
                                Time4 = Time4.AddHours(1);
                                Time5 = Time5.AddHours(1);
                                sSunRise = sSunRise.AddHours(1);
                            }
                            else if ((_astroDimFeature.Location.LatitudeValue >= 0) && (dateTime.CompareTo(startDSTDate) > 0 && dateTime.CompareTo(endDSTDate) < 0))
                            {
                                sSunSet = sSunSet.AddHours(1);
                                Time2 = Time2.AddHours(1);
                                Time3 = Time3.AddHours(1);
                                Time4 = Time4.AddHours(1);
                                Time5 = Time5.AddHours(1);
                                sSunRise = sSunRise.AddHours(1);
                            }
                        }
                        // Average of the sunset and sunrise scale values, stored with the entry.
                        var meanSunsetSunrise = (sSunSet.ADTimeToDouble() + sSunRise.ADTimeToDouble()) / 2.0;
                        SchedulerList.Add(new AstroSchedules(dateTime, dateTime.DayToDouble(), meanSunsetSunrise, sSunSet, sSunRise, Time2, Time3, Time4, Time5, false));
                    }
                }
                RaisePropertyChanged(() => ScheduleTime);
            }
            catch (Exception ex)
            {
                Logger.Exception("AstroDim CalculateSchedulerValues", ex);
            }
            // Reached after both a normal finish and a logged exception, so the lock is always
            // released.
            lockLocationChange = false;
        }

        /// <summary>
        /// Rebuilds the schedule, then shows the selected date's entry unless the feature is
        /// AstroBased and manual mode is on. In that case the manual times just computed are kept.
        /// The savings text is refreshed either way.
        /// </summary>
        public void UpdateScheduleValues()
        {
            CalculateSchedulerValues();
            if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased && !IsManualMode)
            {
                SetSchedulerValue(this.AstroBasedDate.Day, this.AstroBasedDate.Month);
            }
            else if (_astroDimFeature.AstroDimMode != AstroDimMode.AstroBased)
            {
                SetSchedulerValue(this.AstroBasedDate.Day, this.AstroBasedDate.Month);
            }
            RaisePropertyChanged(() => CalculateDayLightSaving);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Reads the enabled and lock state from the feature's Info, wires the time and level
        /// change handlers, and subscribes to messages. No schedule is calculated until a mode is
        /// selected or a message arrives.
        /// </summary>
        public AstroDimAstroBasedViewModel(IAstroDimFeature astroDimFeature,
                                           IDimmingModeData dimmingModeFeature,
                                           IOperatingCurrentData operatingCurrentFeature,
                                           IKeyService keyService) : base(keyService)
        {
            Title = AppResources.F_NavigationDimming;

            //IAstroDimFeataure
            IFeature f = astroDimFeature;
            this.IsEnabled = f.Info.IsEnabled;
            this.Lock = f.Info.Lock;
            this._astroDimFeature = astroDimFeature;
            this._dimmingFeature = dimmingModeFeature;
            this._operatingCurrentFeature = operatingCurrentFeature;

            ScheduleModeSelectedIndex = 0;
            // Assigning through the property hooks UpdateTime on the new empty time set.
            ScheduleTime = new TimeValue();
            // ScheduleOutputLevel reads the feature's DimmingLevels on every access; Cleanup
            // unhooks from whatever instance the feature returns at that time.
            ScheduleOutputLevel.Changed -= UpdateEnergySaving;
            ScheduleOutputLevel.Changed += UpdateEnergySaving;
            IsTimeEnabled = false;
            InitialiseCommands();
            SubscribeToMessages();
        }



        /// <summary>
        /// Releases both subscriptions and the level handler before base cleanup.
        /// </summary>
        public override async Task Cleanup()
        {
            UnsubscribeToMessages();
            ScheduleOutputLevel.Changed -= UpdateEnergySaving;
            await base.Cleanup();
        }

        private void SubscribeToMessages()
        {
            _astroLocationToken = _messenger.Subscribe<SelectedAstroLocationEvent>(OnChangeAstroLocation);
            _astroDimUpdateToken = _messenger.Subscribe<AstroDimFeatureChangedEvent>(OnAstroDimUpdate);
        }

        private void UnsubscribeToMessages()
        {
            _astroLocationToken.Dispose();
            _astroDimUpdateToken.Dispose();
        }
        #endregion

        #region Commands
        public ICommand SetTimeCommand { get; set; }
        private void InitialiseCommands()
        {
            SetTimeCommand = new MvxCommand<int>((itemSelected) => OnSetTimeCommand(itemSelected));
        }

        /// <summary>
        /// Opens the time picker popup for one of the six times.
        /// </summary>
        private void OnSetTimeCommand(int itemSelected)
        {
            // Times 1 and 6 need IsTime1and6Enabled, which requires manual mode. Every other index
            // needs IsTimeEnabled. Both flags also require IsEditable.
            if (((itemSelected == 1 || itemSelected == 6) && IsTime1and6Enabled) || (itemSelected != 1 && itemSelected != 6 && IsTimeEnabled))
            {
                // The popup edits a copy. When the copy changes, UpdateTime receives the copy as
                // sender, validates the chosen element against ScheduleTime, and writes it back,
                // so a rejected value never reaches ScheduleTime.
                var timeValues = new TimeValue();
                ScheduleTime.CopyTo(timeValues);
                timeValues.Changed -= UpdateTime;
                timeValues.Changed += UpdateTime;
                this.MyShowViewModel<DimmingTimeViewModel>(RequestType.Popup, new AstroDimViewModel.SetDimmingTimeParameter(true)
                {
                    TimeItemSelected = itemSelected,
                    TimeValues = timeValues,
                    DefaultValue = DefaultSunSetValue
                });
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A new location changes the sun times, so the schedule is rebuilt and the savings text
        /// refreshed.
        /// </summary>
        private void OnChangeAstroLocation(SelectedAstroLocationEvent obj)
        {
            UpdateScheduleValues();
            UpdateEnergySaving(this, 0);
        }

        private void OnAstroDimUpdate(AstroDimFeatureChangedEvent obj)
        {
            UpdateScheduleValues();
        }

        private void UpdateEnergySaving(object sender, int e)
        {            
            RaisePropertyChanged(() => CalculateDayLightSaving);
        }

        /// <summary>
        /// Handles an element change from ScheduleTime or from a popup copy; the sender must be a
        /// TimeValue. The handler is detached while the validated value is written, so the write
        /// does not call this method again. In manual astro-based mode, the recalculation then
        /// re-derives times 2–5 from times 1 and 6.
        /// </summary>
        private void UpdateTime(object sender, int timeNum)
        {
            ScheduleTime.Changed -= UpdateTime;
            ScheduleTime[timeNum] = ValidateScheduleTime((TimeValue)sender, timeNum);
            CalculateSchedulerValues();
            RaisePropertyChanged(() => ScheduleTime);
            ScheduleTime.Changed += UpdateTime;
        }

        /// <summary>
        /// Returns the value to store for one element. A rejected candidate returns the current
        /// ScheduleTime value, so the element stays as it was. Only elements 1 and 6 are checked;
        /// other indexes pass through unchanged.
        /// </summary>
        private DateTime ValidateScheduleTime(TimeValue value, int timeNum)
        {
            // Time 1 on the same day-of-month as time 6 must be more than 5 minutes before time
            // 6's clock time. Example: time 6 at 06:30, so the limit is 06:25; 06:27 is rejected
            // and 06:20 is accepted.
            if (timeNum == 1)
            {
                if (value[timeNum].Day == ScheduleTime.Element6.Day)
                {
                    var culturalScheduleTimeE6 = new TimeSpan(ScheduleTime.Element6.Hour, ScheduleTime.Element6.Minute,
                                                              ScheduleTime.Element6.Second);
                    culturalScheduleTimeE6 = culturalScheduleTimeE6.Subtract(new TimeSpan(0, 5, 0));
                    var culturalTimeValue = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute,
                                                         value[timeNum].Second);
                    if (culturalScheduleTimeE6 <= culturalTimeValue)
                    {
                        return scheduleTime[timeNum];
                    }
                    else
                        return value[timeNum];
                }
                else
                {
                    // On a different day, time 1 is accepted only from noon on: 11:30 keeps the
                    // old value, 19:00 is taken.
                    var culturalScheduleTimeE6 = new TimeSpan(12, 0, 0);
                    var culturalTimeValue = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute,
                                                         value[timeNum].Second);
                    if (culturalTimeValue < culturalScheduleTimeE6)
                    {
                        return scheduleTime[timeNum];
                    }
                    else
                        return value[timeNum];
                }
            }
            else if (timeNum == 6)
            {
                // Time 6 on the same day as time 1 must be more than 5 minutes after it. Example:
                // time 1 at 18:00, so 18:04 is rejected and 18:06 is accepted.
                if (value[timeNum].Day == ScheduleTime.Element1.Day)
                {
                    var culturalScheduleTimeE1 = new TimeSpan(ScheduleTime.Element1.Hour, ScheduleTime.Element1.Minute,
                                                              ScheduleTime.Element1.Second);
                    culturalScheduleTimeE1 = culturalScheduleTimeE1.Add(new TimeSpan(0, 5, 0));
                    var culturalValue = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute,
                                                     value[timeNum].Second);
                    if (culturalScheduleTimeE1 >= culturalValue)
                    {
                        return scheduleTime[timeNum];
                    }
                    else
                        return value[timeNum];
                }
                else
                {
                    // On a different day, time 6 is accepted up to 11:59:00; 11:59:30 or later
                    // keeps the old value.
                    var culturalScheduleTimeE1 = new TimeSpan(11, 59, 0);
                    var culturalValue = new TimeSpan(value[timeNum].Hour, value[timeNum].Minute,
                                                     value[timeNum].Second);
                    if (culturalValue > culturalScheduleTimeE1)
                    {
                        return scheduleTime[timeNum];
                    }
                    else
                    {
                        return value[timeNum];
                    }
                }
            }
            else
                return value[timeNum];
        }


        /// <summary>
        /// Puts the schedule for one date into ScheduleTime and validates it. It does nothing while
        /// a recalculation holds the lock, and it logs any exception instead of throwing.
        /// </summary>
        void SetSchedulerValue(int day, int month)
        {
            if (!lockLocationChange)
            {
                try
                {
                    // After a manual recalculation has run, the user's manual times are
                    // re-validated as they are and are not replaced from the yearly list.
                    if (IsManualMode && loopCount > 0)
                    {
                        var dt = new DateTime(DateTime.Now.Year, this.AstroBasedDate.Month, this.AstroBasedDate.Day, 0, 0, 0);
                        ValidateScheduleOutputValues(new AstroSchedules(dt, dt.DayToDouble(), 12, scheduleTime.Element1, scheduleTime.Element6, scheduleTime.Element2, scheduleTime.Element3, scheduleTime.Element4, scheduleTime.Element5, false));
                    }
                    else
                    {
                        // Zero or negative parts skip the lookup. A date that does not exist in
                        // the current year, such as 29 February in a non-leap year, throws and is
                        // logged.
                        if (day > 0 && month > 0)
                        {
                            var selectedDate = new DateTime(DateTime.Now.Year, month, day);
                            if (SchedulerList.Count > 0)
                            {
                                lock (schedulerList)
                                {
                                    // Matches on exact AstroDate equality, so the yearly list's
                                    // dates must carry the same time of day as this midnight date.
                                    var value = schedulerList.Where(x => x.AstroDate == selectedDate).Select(x => x).FirstOrDefault();
                                    if (value != null)
                                    {
                                        DefaultSunSetValue = value.DTScheduleSunSet;
                                        // All six elements are copied with the handler off, so
                                        // UpdateTime does not run once per element.
                                        // DefaultSunSetValue is updated for the time picker.
                                        scheduleTime.Changed -= UpdateTime;
                                        scheduleTime.Element1 = value.DTScheduleSunSet;
                                        scheduleTime.Element2 = value.DTScheduleTimeSR2;
                                        scheduleTime.Element3 = value.DTScheduleTimeSR3;
                                        scheduleTime.Element4 = value.DTScheduleTimeSR4;
                                        scheduleTime.Element5 = value.DTScheduleTimeSR5;
                                        scheduleTime.Element6 = value.DTScheduleSunRise;
                                        scheduleTime.Changed += UpdateTime;
                                    }
                                    RaisePropertyChanged(() => ScheduleTime);
                                    ValidateScheduleOutputValues(value);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception("AstroDim SetSchedulerValue", ex);
                }
            }
        }

        /// <summary>
        /// Not cached: each read returns the feature's current DimmingLevels, whose IsValid flags
        /// the validation methods set.
        /// </summary>
        public OutputLevel ScheduleOutputLevel { get => _astroDimFeature.DimmingLevels; }

        public bool barsEnabled { get; set; }
        /// <summary>
        /// Combines the stored flag with IsEditable.
        /// </summary>
        public bool BarsEnabled
        {
            get
            {
                return barsEnabled && IsEditable;
            }
            set
            {
                barsEnabled = value;
            }
        }

        /// <summary>
        /// Both outputs stay DateTime.MinValue unless both sun results are non-null. The set time
        /// is placed on the given date, and the rise time, read from the same result's Rise, on the
        /// following day.
        /// </summary>
        public void SetSunLocation(DateTime dateTime, out DateTime sunSet, out DateTime sunRise)
        {
            sunSet = default(DateTime);
            sunRise = default(DateTime);
            AstroBasedUtils.GetSunLocation(dateTime, out SunDawn sunset, out SunDawn sunrise, _astroDimFeature.Location.Offset, _astroDimFeature.Location.LatitudeValue, _astroDimFeature.Location.LongitudeValue);
            if (sunset != null && sunrise != null)
            {
                sunSet = AstroBasedUtils.DoubleTimeToDate(dateTime, sunset.Set);
                dateTime = dateTime.AddDays(1);
                sunRise = AstroBasedUtils.DoubleTimeToDate(dateTime, sunset.Rise);
            }
        }

        /// <summary>
        /// Returns the per-day average of the summed nightly saving, as a whole percent. Example: a
        /// sum of 146.4 rounds to 146.40, ×100 is 14640, ÷365 is 40.1, truncated to 40. An empty
        /// list gives 0.
        /// </summary>
        private decimal CalculateSaving()
        {
            decimal calculatedSaving = new decimal();
            if (SchedulerList != null && SchedulerList.Count > 0)
            {
                calculatedSaving = Convert.ToDecimal(CalculateSavings(ScheduleOutputLevel.Element1, ScheduleOutputLevel.Element2, ScheduleOutputLevel.Element3, ScheduleOutputLevel.Element4, ScheduleOutputLevel.Element5));
            }
            return Math.Truncate((Math.Round(calculatedSaving, 2) * 100) / 365);
        }

        /// <summary>
        /// Sums, over every scheduled night, the fraction of full-output energy saved. Each
        /// segment's length is weighted by 100 minus its level and divided by night length × 100.
        /// </summary>
        private double CalculateSavings(double onLevel, double dimLevel1, double dimLevel2, double dimLevel3, double dimLevel4)
        {
            double totalScheduleSaving = 0;
            // When all five levels are equal, the loop is skipped. Example: level 60 gives 366 ×
            // 40 / 100 = 146.4.
            if (dimLevel4 == dimLevel1 && onLevel == dimLevel1 && dimLevel1 == dimLevel2 && dimLevel2 == dimLevel3 && dimLevel4 == dimLevel3)
            {
                return (366 * (100 - onLevel) / 100);
            }
            else
            {
                for (int iCount = 0; iCount < SchedulerList.Count; iCount++)
                {
                    DateTime sRTimeValue2 = SchedulerList[iCount].DTScheduleTimeSR2;
                    DateTime sRTimeValue3 = SchedulerList[iCount].DTScheduleTimeSR3;
                    DateTime sRTimeValue4 = SchedulerList[iCount].DTScheduleTimeSR4;
                    DateTime sRTimeValue5 = SchedulerList[iCount].DTScheduleTimeSR5;
                    DateTime sunSetValue = SchedulerList[iCount].DTScheduleSunSet;
                    DateTime sunRiseValue = SchedulerList[iCount].DTScheduleSunRise;
                    // Clamps times 2–5 into the night: any time at or before sunset becomes
                    // sunset, then any at or after sunrise becomes sunrise, so out-of-range steps
                    // count as zero-length segments.
                    if (SchedulerList[iCount].DTScheduleSunSet >= SchedulerList[iCount].DTScheduleTimeSR2)
                    {
                        sRTimeValue2 = SchedulerList[iCount].DTScheduleSunSet;
                    }
                    if (SchedulerList[iCount].DTScheduleSunSet >= SchedulerList[iCount].DTScheduleTimeSR3)
                    {
                        sRTimeValue3 = SchedulerList[iCount].DTScheduleSunSet;
                    }
                    if (SchedulerList[iCount].DTScheduleSunSet >= SchedulerList[iCount].DTScheduleTimeSR4)
                    {
                        sRTimeValue4 = SchedulerList[iCount].DTScheduleSunSet;
                    }
                    if (SchedulerList[iCount].DTScheduleSunSet >= SchedulerList[iCount].DTScheduleTimeSR5)
                    {
                        sRTimeValue5 = SchedulerList[iCount].DTScheduleSunSet;
                    }
                    if (SchedulerList[iCount].DTScheduleSunRise <= SchedulerList[iCount].DTScheduleTimeSR5)
                    {
                        sRTimeValue5 = SchedulerList[iCount].DTScheduleSunRise;
                    }
                    if (SchedulerList[iCount].DTScheduleSunRise <= SchedulerList[iCount].DTScheduleTimeSR4)
                    {
                        sRTimeValue4 = SchedulerList[iCount].DTScheduleSunRise;
                    }
                    if (SchedulerList[iCount].DTScheduleSunRise <= SchedulerList[iCount].DTScheduleTimeSR3)
                    {
                        sRTimeValue3 = SchedulerList[iCount].DTScheduleSunRise;
                    }
                    if (SchedulerList[iCount].DTScheduleSunRise <= SchedulerList[iCount].DTScheduleTimeSR2)
                    {
                        sRTimeValue2 = SchedulerList[iCount].DTScheduleSunRise;
                    }

                    var time2FromSunSet = sRTimeValue2.Subtract(sunSetValue);
                    double timeFrom2RTo3 = AstroBasedUtils.GetTimeInDoubleValue(time2FromSunSet);

                    var time3From2 = sRTimeValue3.Subtract(sRTimeValue2);
                    double timeFrom3RTo2R = AstroBasedUtils.GetTimeInDoubleValue(time3From2);

                    var time4From3 = sRTimeValue4.Subtract(sRTimeValue3);
                    double timeFromto4RTo3R = AstroBasedUtils.GetTimeInDoubleValue(time4From3);

                    var time5From4 = sRTimeValue5.Subtract(sRTimeValue4);
                    double timeFrom5RTo4R = AstroBasedUtils.GetTimeInDoubleValue(time5From4);


                    var timeSunRiseFrom5 = sunRiseValue.Subtract(sRTimeValue5);
                    double timeFrom6To5R = AstroBasedUtils.GetTimeInDoubleValue(timeSunRiseFrom5);

                    var timeFullDay = sunRiseValue.Subtract(sunSetValue);
                    double fullDay = AstroBasedUtils.GetTimeInDoubleValue(timeFullDay);

                    // Example: sunset 18:00, sunrise 06:00 (12 h); times 2–5 at 20:00, 22:00,
                    // 02:00, 04:00; levels 100, 50, 50, 50, 100. Segments contribute 0 + 100 + 200
                    // + 100 + 0 = 400, and 400 / (12 × 100) ≈ 0.33 for that night.
                    totalScheduleSaving += ((100 - onLevel) * timeFrom2RTo3 + (100 - dimLevel1) * timeFrom3RTo2R + (100 - dimLevel2) *
                                   timeFromto4RTo3R + (100 - dimLevel3) * timeFrom5RTo4R + (100 - dimLevel4) * timeFrom6To5R) / (fullDay * 100);

                }
                return totalScheduleSaving;
            }
        }
        #region Validation Logic
        /// <summary>
        /// Sets the IsValid flags of ScheduleOutputLevel for one schedule by computing per-time
        /// error codes and mapping them onto the levels.
        /// </summary>
        private void ValidateScheduleOutputValues(AstroSchedules selSchedulesValue)
        {
            List<TFTBackend.LocationService.ErrorValidationValue> errorValidationListValues = InitErrorValidationObjects(selSchedulesValue);
            ValidateErrorObjects(errorValidationListValues);
        }

        /// <summary>
        /// Level n, for n from 1 to 5, is invalid when entry n has code 1, 2, 5, 6 or 7, or entry
        /// n−1 has code 3, 4 or 8. Entries 0 and 5 never carry a code, so level 1 depends only on
        /// entry 1 and level 5 only on entry 4.
        /// </summary>
        private void ValidateErrorObjects(List<TFTBackend.LocationService.ErrorValidationValue> list)
        {
            for (int index = 1; index <= 6; index++)
            {
                switch (index)
                {
                    case 1:
                        // Level 1 depends only on the early-side codes of entry 1 (time 2),
                        // because entry 0 is never coded.
                        if (list[1].ErrorId != 1 && list[1].ErrorId != 2 && list[1].ErrorId != 5 && list[1].ErrorId != 6 && list[1].ErrorId != 7)
                        {
                            ScheduleOutputLevel.IsValid1 = true;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid1 = false;
                        }
                        break;
                    case 2:
                        // Example: entry 1 with code 8 or entry 2 with code 2 makes level 2
                        // invalid. Entry 2's code 2 does not affect level 3, which checks only
                        // codes 3, 4 and 8 of entry 2.
                        if (list[1].ErrorId != 3 && list[1].ErrorId != 4 && list[2].ErrorId != 1 && list[2].ErrorId != 2 && list[2].ErrorId != 5 && list[2].ErrorId != 6 && list[2].ErrorId != 7 && list[1].ErrorId != 8)
                        {
                            ScheduleOutputLevel.IsValid2 = true;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid2 = false;
                        }

                        break;
                    case 3:
                        if (list[2].ErrorId != 3 && list[2].ErrorId != 4 && list[3].ErrorId != 1 && list[3].ErrorId != 2 && list[3].ErrorId != 5 && list[3].ErrorId != 6 && list[3].ErrorId != 7 && list[2].ErrorId != 8)
                        {
                            ScheduleOutputLevel.IsValid3 = true;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid3 = false;
                        }

                        break;
                    case 4:
                        if (list[3].ErrorId != 3 && list[3].ErrorId != 4 && list[4].ErrorId != 1 && list[4].ErrorId != 2 && list[4].ErrorId != 5 && list[4].ErrorId != 6 && list[4].ErrorId != 7 && list[3].ErrorId != 8)
                        {
                            ScheduleOutputLevel.IsValid4 = true;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid4 = false;
                        }
                        break;
                    case 5:
                        // Level 5 checks only the late-side codes of entry 4 (time 5).
                        if (list[4].ErrorId != 3 && list[4].ErrorId != 4 && list[4].ErrorId != 8)
                        {
                            ScheduleOutputLevel.IsValid5 = true;
                        }
                        else
                        {
                            ScheduleOutputLevel.IsValid5 = false;
                        }

                        break;
                    case 6:
                        break;
                }

            }
        }

        /// <summary>
        /// Builds exactly six entries in a fixed order: sunset, times 2–5, then sunrise. Entries
        /// 1–5 carry level elements 1–5 and entry 0 carries level 0. Error codes are assigned to
        /// entries 1–4, and only in AstroBased mode.
        /// </summary>
        private List<TFTBackend.LocationService.ErrorValidationValue> InitErrorValidationObjects(AstroSchedules selSchedulesValue)
        {
            // In AstroBased mode, each entry uses ADTimeToDouble as its scale and marks PM times
            // as today's. In other modes, it uses TimeToDouble and marks every time as today's; no
            // codes are assigned, so every IsValid flag ends up true.
            bool isSlider = _astroDimFeature.AstroDimMode == AstroDimMode.AstroBased;
            var errorValidationListValues = new List<TFTBackend.LocationService.ErrorValidationValue>();
            if (isSlider)
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleSunSet,
                    OutputLevel = 0,
                    OperatingTime = selSchedulesValue.DTScheduleSunSet.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleSunSet.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleSunSet.ToString("tt", CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleSunSet,
                    OutputLevel = 0,
                    OperatingTime =  selSchedulesValue.DTScheduleSunSet.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleSunSet.TimeToDouble(),
                    IsTodaysValue = true
                });
            }
            if (isSlider)
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR2,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element1),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR2.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR2.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR2.ToString("tt", CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR2,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element1),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR2.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR2.TimeToDouble(),
                    IsTodaysValue = true
                });
            }
            if (isSlider)
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR3,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element2),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR3.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR3.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR3.ToString("tt", CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR3,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element2),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR3.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR3.TimeToDouble(),
                    IsTodaysValue = true
                });
            }
            if (isSlider)
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR4,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element3),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR4.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR4.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR4.ToString("tt", CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR4,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element3),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR4.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR4.TimeToDouble(),
                    IsTodaysValue = true
                });
            }
            if (isSlider)
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR5,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element4),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR5.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR5.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleTimeSR5.ToString("tt", CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleTimeSR5,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element4),
                    OperatingTime =  selSchedulesValue.DTScheduleTimeSR5.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleTimeSR5.TimeToDouble(),
                    IsTodaysValue = true
                });
            }
            if (isSlider)
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleSunRise,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element5),
                    OperatingTime =  selSchedulesValue.DTScheduleSunRise.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleSunRise.ADTimeToDouble(),
                    IsTodaysValue = selSchedulesValue.DTScheduleSunRise.ToString("tt", CultureInfo.InvariantCulture).Contains("PM")
                });
            }
            else
            {
                errorValidationListValues.Add(new TFTBackend.LocationService.ErrorValidationValue
                {
                    ErrorId = 0,
                    Value = selSchedulesValue.DTScheduleSunRise,
                    OutputLevel = Convert.ToDouble(ScheduleOutputLevel.Element5),
                    OperatingTime =  selSchedulesValue.DTScheduleSunRise.TimeToDouble(),
                    ScaleValueOfTime =  selSchedulesValue.DTScheduleSunRise.TimeToDouble(),
                    IsTodaysValue = true
                });
            }
            // Switch-on and switch-off fade times are looked up by the feature's keys and
            // converted to scale units. They are used only by codes 7 and 8 below.
            string switchOntimeNameByKey = ConstantListValues.Instance.AstroDimSwitchOnRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOnFadeTime).Value;
            var sOnDateTime = AstroBasedUtils.AstroFadeTimeToDouble(switchOntimeNameByKey);
            string switchOfftimeNameByKey = ConstantListValues.Instance.AstroDimSwitchOffRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOffFadeTime).Value;
            var sOffDateTime = AstroBasedUtils.AstroFadeTimeToDouble(switchOfftimeNameByKey);
            // For each of entries 1–4, the first matching rule sets the code. The index ± 1
            // neighbours always exist because the list has six entries. Codes: 1 is a PM entry
            // with operating time below 12; 2 is at or before sunset in the same half-day; 3 is an
            // AM entry with operating time 12 or more; 4 is after sunrise in the same half-day; 5
            // and 6 are out of order with a neighbour; 7 is inside the switch-on fade; 8 is inside
            // the switch-off fade.
            if (isSlider)
            {
                for (int index = 1; index <= 4; index++)
                {
                    if (errorValidationListValues[index].IsTodaysValue && errorValidationListValues[index].OperatingTime < 12)
                    {
                        errorValidationListValues[index].ErrorId = 1;
                    }
                    else if (errorValidationListValues[index].IsTodaysValue == errorValidationListValues[0].IsTodaysValue &&
                        errorValidationListValues[index].ScaleValueOfTime <= errorValidationListValues[0].ScaleValueOfTime)
                    {
                        errorValidationListValues[index].ErrorId = 2;
                    }
                    else if (!errorValidationListValues[index].IsTodaysValue &&
                            errorValidationListValues[index].OperatingTime >= 12)
                    {
                        errorValidationListValues[index].ErrorId = 3;
                    }
                    else if (errorValidationListValues[index].IsTodaysValue == errorValidationListValues[5].IsTodaysValue && errorValidationListValues[index].ScaleValueOfTime > errorValidationListValues[5].ScaleValueOfTime)
                    {
                        errorValidationListValues[index].ErrorId = 4;
                    }
                    else if (errorValidationListValues[index].ScaleValueOfTime < errorValidationListValues[index - 1].ScaleValueOfTime &&
                        errorValidationListValues[index - 1].OperatingTime > errorValidationListValues[0].OperatingTime)
                    {
                        errorValidationListValues[index].ErrorId = 5;
                    }
                    else if (errorValidationListValues[index].ScaleValueOfTime > errorValidationListValues[index + 1].ScaleValueOfTime &&
                        errorValidationListValues[index + 1].OperatingTime < errorValidationListValues[5].OperatingTime)
                    {
                        errorValidationListValues[index].ErrorId = 6;
                    }
                    else if (errorValidationListValues[index - 1].IsTodaysValue == errorValidationListValues[index].IsTodaysValue &&
                        errorValidationListValues[0].ScaleValueOfTime + sOnDateTime >= errorValidationListValues[index].ScaleValueOfTime)
                    {
                        errorValidationListValues[index].ErrorId = 7;
                    }
                    else if (errorValidationListValues[index].IsTodaysValue == errorValidationListValues[index + 1].IsTodaysValue &&
                        errorValidationListValues[index].ScaleValueOfTime >= errorValidationListValues[5].ScaleValueOfTime - sOffDateTime)
                    {
                        errorValidationListValues[index].ErrorId = 8;
                    }
                    else
                    {
                        errorValidationListValues[index].ErrorId = 0;
                    }
                }
            }
            return errorValidationListValues;
        }

        #endregion /Validation Logic
        #endregion /Private Methods

        /// <summary>
        /// One picker item, pairing a display name with the schedule type that
        /// ScheduleModeSelectedItem's setter switches on.
        /// </summary>
        public class ScheduleMode
        {
            public string Name { get; set; }
            public ScheduleType SType { get; set; }

            public ScheduleMode(string v, ScheduleType sunrise_Sunset)
            {
                Name = v;
                SType = sunrise_Sunset;
            }
        }

        /// <summary>
        /// Numeric values match the order of ScheduleModeList, which lists sunrise/sunset first at
        /// index 0.
        /// </summary>
        public enum ScheduleType
        {
            Sunrise_Sunset = 0,
            Manual = 1,
        }
    }
}
