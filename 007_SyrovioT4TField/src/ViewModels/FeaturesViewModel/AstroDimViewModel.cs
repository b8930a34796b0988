/*
 * Backs the astro dimming screen: it shows an astro dim feature's five-point reference schedule of
 * times and its output levels, and keeps the times spaced by the feature's minimum time
 * difference. Time edits reach UpdateTime through the schedule's Changed event, either from the
 * schedule itself or from a copy handed to the time popup. A mode-specific step check corrects the
 * edited point before the whole schedule is written back to the feature. From construction until
 * Cleanup, messenger subscriptions handle fade-time, astro-mode, location and operating-mode
 * messages, which trigger whole-chain revalidation, default schedules or enabling changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;
using Syrovio.TFTBackend.UseCases.Offline.SmartValueValidator.Contracts;
using Syrovio.T4TField.ViewModels.ModalsViewModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.Resources;
using System.Windows.Input;
using MvvmCross.Commands;
using System.Globalization;
using Syrovio.T4TField.Constants;
using Syrovio.TFTBackend.DataModel.Helper;

namespace Syrovio.T4TField.ViewModels.FeaturesViewModel
{
    public class AstroDimViewModel : BaseFeatureViewModel
    {
        IDimmingModeData _dimmingFeature;
        IAstroDimFeature _astroDimFeature;
        IOperatingCurrentData _operatingCurrentFeature;
        MvvmCross.Plugin.Messenger.MvxSubscriptionToken _astroDimToken;
        MvvmCross.Plugin.Messenger.MvxSubscriptionToken _astroModeToken;
        MvvmCross.Plugin.Messenger.MvxSubscriptionToken _astroLocationToken;
        MvvmCross.Plugin.Messenger.MvxSubscriptionToken _operatingModeToken;

        /// <summary>
        /// Set by OnChangeOperatingMode, which then raises a property-changed notice under this
        /// name.
        /// </summary>
        public OperatingModeEnum OperatingModeEnum;

        /// <summary>
        /// Enable and lock flags are read once from the feature's info here; afterwards
        /// OnChangeOperatingMode changes IsEnabled. Binding sets ReferenceScheduleTime, which hooks
        /// UpdateTime before any message subscription exists.
        /// </summary>
        public AstroDimViewModel(IAstroDimFeature astroDimFeature, IDimmingModeData dimmingModeFeature, IOperatingCurrentData operatingCurrentFeature, IKeyService keyService)
            : base(keyService)
        {
            Title = AppResources.F_NavigationDimming;

            _astroDimFeature = astroDimFeature;
            _dimmingFeature = dimmingModeFeature;
            _operatingCurrentFeature = operatingCurrentFeature;

            // The astro dim feature must also implement IFeature, otherwise this cast throws
            // InvalidCastException.
            var featureValue = (IFeature)astroDimFeature;
            IsEnabled = featureValue.Info.IsEnabled;
            Lock = featureValue.Info.Lock;          

            InitialiseCommands();
            Bind4DimDataModelToUI();
            SubscribeToMessages();
        }

        public override Task Cleanup()
        {
            // Disposing the four tokens ends the subscriptions, so messages no longer reach this
            // view model after cleanup.
            UnsubscribeToMessages();          

            return base.Cleanup();
        }

        void SubscribeToMessages()
        {
            // A fade-time change revalidates the whole time chain for the current mode rather than
            // a single point.
            _astroDimToken = _messenger.Subscribe<ChangedAstroDimFadeTimeEvent>(e => ValidateTimeLevels());
            _astroModeToken = _messenger.Subscribe<SelectedAstroModeEvent>(OnChangeAstroDimMode);
            _astroLocationToken = _messenger.Subscribe<SelectedAstroLocationEvent>(OnChangeAstroLocation);
            _operatingModeToken = _messenger.Subscribe<SelectedOperatingModeEvent>(OnChangeOperatingMode);
        }

        void UnsubscribeToMessages()
        {
            _astroDimToken.Dispose();
            _astroModeToken.Dispose();
            _astroLocationToken.Dispose();
            _operatingModeToken.Dispose();
        }

        void InitialiseCommands()
        {
            // SetTimeCommand takes the index of the schedule point to edit; the five output
            // commands are bound to fixed indexes 1 to 5.
            SetTimeCommand = new MvxCommand<int>(OnSetTimeCommand);

            ValidateOutputValue1 = new MvxCommand(OnValidateOutputValue1);
            ValidateOutputValue2 = new MvxCommand(OnValidateOutputValue2);
            ValidateOutputValue3 = new MvxCommand(OnValidateOutputValue3);
            ValidateOutputValue4 = new MvxCommand(OnValidateOutputValue4);
            ValidateOutputValue5 = new MvxCommand(OnValidateOutputValue5);
        }

        /// <summary>
        /// Replaces the schedule with the feature's default times after a switch to time based. The
        /// null check builds a time-based schedule first, and assigning through the property hooks
        /// UpdateTime on the new object.
        /// </summary>
        void SetTimeBasedRSTimeToDefault()
        {
            if (ReferenceScheduleTime == null)
                InitialiseReferenceScheduleTimeBasedTime();

            var time = _astroDimFeature.GetDefaultReferenceScheduleTime();
            ReferenceScheduleTime = time;

            RaisePropertyChanged(() => ReferenceScheduleTime);
        }

        void InitialiseReferenceScheduleTimeBasedTime()
        {
            ReferenceScheduleTime = _astroDimFeature.GetTimeBasedReferenceScheduleTime();
        }

        void InitialiseReferenceScheduleAstroBasedTime()
        {
            ReferenceScheduleTime = _astroDimFeature.GetAstroBasedReferenceScheduleTime();
        }

        /// <summary>
        /// Number is the index of the edited point and sender holds the new times. The corrected
        /// value is written into the view model's own schedule, not into sender, and the feature's
        /// dim durations are then updated from it. UpdateTime is detached during the write so that
        /// a Changed raised by the indexer does not re-enter this handler. In any mode other than
        /// the two checked, the point is kept as edited but the feature is still updated.
        /// </summary>
        private void UpdateTime(object sender, int number)
        {
            ReferenceScheduleTime.Changed -= UpdateTime;


            if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
            {
                ReferenceScheduleTime[number] = ValidateTimeBaseTimeStepIncrement(_astroDimFeature.MinimumDifferencesInTime, (TimeValue)sender, number);

            }
            else if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
            {
                ReferenceScheduleTime[number] = ValidateAstroBasedTimeStepIncrement(_astroDimFeature.MinimumDifferencesInTime, (TimeValue)sender, number);
            }

            RaisePropertyChanged("ReferenceScheduleTime");

            _astroDimFeature.UpdateDimDurationToDataModel(ReferenceScheduleTime);

            ReferenceScheduleTime.Changed += UpdateTime;
        }

        /// <summary>
        /// Point 2 is checked against the next point and a 12:00 floor, point 5 against the
        /// previous point and a ceiling of 11:59 on the following day, and every other index
        /// against both neighbours.
        /// </summary>
        private DateTime ValidateAstroBasedTimeStepIncrement(TimeSpan requiredTimeStamp, TimeValue sender, int time)
        {
            if (time == 2)
                return ValidateTimeStep2Increment(requiredTimeStamp, sender, time);
            else if (time == 5)
                return ValidateTimeStep5Increment(requiredTimeStamp, sender, time);
            else
                return ValidateTimeStepIncrement(requiredTimeStamp, sender, time);
        }



        DateTime ValidateTimeStep5Increment(TimeSpan requiredTimeStamp, TimeValue sender, int time)
        {

            var prevTime = sender[time - 1];
            var currTime = sender[time];
            // DateTime.Parse of a time-only string gives today's date at that time, so the limit
            // is 11:59 tomorrow.
            var limitTime = DateTime.Parse("11:59").AddDays(1);
            var hrBwTimeGap = currTime.Subtract(prevTime);
            var prevTimeStepGap = limitTime.Subtract(prevTime);

            // A point that is not after the previous one, or that lies beyond the limit, is
            // returned unchanged.
            if (prevTime < currTime && currTime <= limitTime)
            {
                // pushes
                if (hrBwTimeGap >= requiredTimeStamp)
                {
                    return currTime;
                }
                // prev-next gap is greater then 2* required gap
                else if (prevTimeStepGap >= System.TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                {

                    // Both middle branches give the same result, prev plus the required gap.
                    // Example: required 30 min, prev 23:40 today, curr 23:50; the 10 min gap
                    // fails, and the 12 h 19 min left before the limit passes, so 00:10 tomorrow
                    // is returned.
                    return prevTime.Add(requiredTimeStamp); ;
                }
                // next push -> prev = req gap, 
                else if (prevTimeStepGap > System.TimeSpan.FromTicks(requiredTimeStamp.Ticks))
                {

                    return prevTime.Add(requiredTimeStamp);
                }
                // skips validation
                else
                {
                    // Prev lies within one required gap of the limit, so the value currently held
                    // at this index in the view model's schedule is returned. That is the pre-edit
                    // value when sender is the popup's copy, and the edited value when sender is
                    // the schedule itself.
                    return referenceScheduleTime[time];
                }
            }
            return currTime;

        }

        /// <summary>
        /// Example: required 30 min, curr 18:50, next 19:00; the 10 min gap fails, next is 7 h past
        /// 12:00, so 18:30 is returned.
        /// </summary>
        DateTime ValidateTimeStep2Increment(TimeSpan requiredTimeStamp, TimeValue sender, int time)
        {

            // 12:00 today; a point before it, or one not before its successor, is returned
            // unchanged.
            var limitTime = DateTime.Parse("12:00");
            var currTime = sender[time];
            var nextTime = sender[time + 1];
            var hrBwTimeGap = nextTime.Subtract(currTime);
            var nextTimeStepGap = nextTime.Subtract(limitTime);

            if (limitTime <= currTime && currTime < nextTime)
            {

                // pushes
                if (hrBwTimeGap >= requiredTimeStamp)
                {
                    return currTime;
                }
                // next-limit gap is at least the required gap
                else if (nextTimeStepGap >= System.TimeSpan.FromTicks(requiredTimeStamp.Ticks))
                {

                    return nextTime.Subtract(requiredTimeStamp);
                }
                // skips validation
                else
                {
                    // Next lies less than one gap after 12:00, so moving curr back would cross the
                    // floor; the held value is used instead.
                    return referenceScheduleTime[time];
                }

            }
            return currTime;
        }

        /// <summary>
        /// When prev, curr and next share an AM or PM designator, plain differences are used.
        /// Otherwise the difference that crosses midnight gets 24 hours added, since 23 hours plus
        /// 60 minutes normalise to a day, which treats the later point as lying on the next day.
        /// Unlike the edge checks, gaps here must strictly exceed the required span.
        /// </summary>
        DateTime ValidateTimeStepIncrement(TimeSpan requiredTimeStamp, TimeValue sender, int time)
        {
            var currTime = sender[time];
            var prevTime = sender[time - 1];
            var nextTime = sender[time + 1];
            var bwTimeStampForAMTimeOnly = new TimeSpan();
            var bwTimeStampForPMTimeOnly = new TimeSpan();

            // The invariant culture makes the "tt" designator AM or PM whatever the device
            // language.
            var currTimeMid = currTime.ToString("tt", CultureInfo.InvariantCulture);
            var prevTimeMid = prevTime.ToString("tt", CultureInfo.InvariantCulture);
            var nextTimeMid = nextTime.ToString("tt", CultureInfo.InvariantCulture);

            var hrBwCurrTimeAndPrevTime = currTime.Subtract(prevTime);
            var hrBwCurrTimeAndNextTime = nextTime.Subtract(currTime);

            if ((prevTimeMid.Contains("PM") && currTimeMid.Contains("PM") && nextTimeMid.Contains("PM")) ||
                (prevTimeMid.Contains("AM") && currTimeMid.Contains("AM") && nextTimeMid.Contains("AM")))
            {
                if (hrBwCurrTimeAndPrevTime > requiredTimeStamp)
                {
                    if (hrBwCurrTimeAndNextTime > requiredTimeStamp)
                    {
                        return currTime;
                    }
                    else
                    {
                        // calculating the gap between next and prev
                        var prevNextTimeGap = nextTime.Subtract(prevTime);
                        // Only the hours and minutes of next minus prev are kept, so any day
                        // component is dropped before the doubling test.
                        var gap = new TimeSpan(0, prevNextTimeGap.Hours, prevNextTimeGap.Minutes, 0, 0);

                        // pushes if the gap is greater then calculated
                        if (gap >= System.TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                        {
                            return nextTime.Subtract(requiredTimeStamp);

                        }
                        else
                        {
                            return referenceScheduleTime[time];
                        }

                    }
                }
                else
                {
                    // A curr within one gap of prev is pushed forward to exactly one gap after
                    // prev, without checking next.
                    return prevTime.Add(requiredTimeStamp);
                };
            }
            else
            {
                // Example for PM, PM, AM with all three on the same date: curr 23:30 and next
                // 00:15 give next minus curr of minus 23 h 15 min. Then 23 h minus 23 h, plus 60
                // min minus 15 min, gives 45 min, the span across midnight.
                if (prevTimeMid.Contains("PM") && currTimeMid.Contains("PM") && nextTimeMid.Contains("AM"))
                {
                    bwTimeStampForPMTimeOnly = new TimeSpan(0, hrBwCurrTimeAndPrevTime.Hours, hrBwCurrTimeAndPrevTime.Minutes, 0, 0);
                    bwTimeStampForAMTimeOnly = new TimeSpan(0, 23 + hrBwCurrTimeAndNextTime.Hours, 60 + hrBwCurrTimeAndNextTime.Minutes, 0, 0);
                }
                // Any designator mix other than these two leaves both spans at zero. With a
                // positive required gap, control then reaches the final else and returns prev plus
                // the gap.
                if (prevTimeMid.Contains("PM") && currTimeMid.Contains("AM") && nextTimeMid.Contains("AM"))
                {

                    bwTimeStampForPMTimeOnly = new TimeSpan(0, 23 + hrBwCurrTimeAndPrevTime.Hours, 60 + hrBwCurrTimeAndPrevTime.Minutes, 0, 0);
                    bwTimeStampForAMTimeOnly = new TimeSpan(0, hrBwCurrTimeAndNextTime.Hours, hrBwCurrTimeAndNextTime.Minutes, 0, 0);
                }
                if (bwTimeStampForPMTimeOnly > requiredTimeStamp)
                {
                    if (bwTimeStampForAMTimeOnly > requiredTimeStamp)
                    {
                        return currTime;
                    }
                    else
                    {

                        // calculating the gap between next and prev

                        var gap = new TimeSpan(0, 23 + hrBwCurrTimeAndPrevTime.Hours, 60 + hrBwCurrTimeAndPrevTime.Minutes, 0, 0);


                        // pushes if the gap is greater then calculated
                        if (gap >= System.TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                        {
                            // The span tested above is prev to curr with 24 hours added, the same
                            // value as the PM span in the PM, AM, AM case, not the span to next.
                            return nextTime.Subtract(requiredTimeStamp);

                        }
                        else
                        {
                            return referenceScheduleTime[time];
                        }



                    }
                }
                else
                {
                    return prevTime.Add(requiredTimeStamp);
                };
            }

        }

        /// <summary>
        /// The point is kept when it is more than one gap after prev and more than one gap before
        /// next. It is pulled back to one gap before next when next lies at least two gaps after
        /// prev, and otherwise falls back to the held value. A point too close to prev goes to prev
        /// plus the gap. sender[time + 1] is read for every index, including 5.
        /// </summary>
        DateTime ValidateTimeBaseTimeStepIncrement(TimeSpan requiredTimeStamp, TimeValue sender, int time)
        {
            var currTime = sender[time];
            var prevTime = sender[time - 1];
            var nextTime = sender[time + 1];
            var b4Time = currTime.Subtract(prevTime);
            var nextTimeGap = nextTime.Subtract(currTime);
            var prevNextTimeGap = nextTime.Subtract(prevTime);

            // time only time stamp < 00:01 on 6th element
            if (time == 5)
            {
                // For index 5 the gap to prev is checked first; if it fails, the general checks
                // below still run.
                if (b4Time > requiredTimeStamp)
                    return currTime;
            }

            if (b4Time > requiredTimeStamp)
            {
                if (nextTimeGap > requiredTimeStamp)
                {
                    return currTime;
                }
                else
                {
                    // calculating the gap between next and prev
                    var gap = new TimeSpan(0, prevNextTimeGap.Hours, prevNextTimeGap.Minutes, 0, 0);

                    // pushes if the gap is greater then calculated
                    if (gap >= System.TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                    {
                        // Example: required 30 min, prev 20:00, curr 21:50, next 22:00. Curr
                        // clears prev but is 10 min from next, and next minus prev is 2 h, which
                        // is at least 60 min, so 21:30 is returned.
                        return nextTime.Subtract(requiredTimeStamp);

                    }
                    else
                    {
                        return referenceScheduleTime[time];
                    }

                }
            }
            else
            {
                return prevTime.Add(requiredTimeStamp);
            };
        }


        /// <summary>
        /// Whole-schedule revalidation by mode; in any other mode the schedule is left alone.
        /// </summary>
        void ValidateTimeLevels()
        {
            if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
                ValidateAstroBasedTimeLevels();

            if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
                ValidateTimeBasedTimeLevels();
        }

        /// <summary>
        /// Bound to Changed on the feature's DimmingLevels; re-announcing
        /// ReferenceScheduleOutputLevel makes bindings reread the levels.
        /// </summary>
        void UpdateOutputLevel(object sender, int e)
        {
            RaisePropertyChanged("ReferenceScheduleOutputLevel");
        }

        /// <summary>
        /// In a mode other than the two checked, ReferenceScheduleTime stays null. Output levels
        /// are the feature's DimmingLevels object itself, and time editing is switched on, still
        /// subject to IsEditable.
        /// </summary>
        void Bind4DimDataModelToUI()
        {
            if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
            {
                InitialiseReferenceScheduleTimeBasedTime();
            }
            else if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
            {
                InitialiseReferenceScheduleAstroBasedTime();
            }

            ReferenceScheduleOutputLevel = _astroDimFeature.DimmingLevels;

            IsTimeEnabled = true;
        }

        OutputLevel referenceScheduleOutputLevel;
        public OutputLevel ReferenceScheduleOutputLevel
        {
            get
            {
                return referenceScheduleOutputLevel;
            }
            set
            {
                referenceScheduleOutputLevel = value;

                // The handler is hooked on the feature's DimmingLevels, not on value. Removing it
                // before adding it keeps one subscription however often the setter runs.
                _astroDimFeature.DimmingLevels.Changed -= UpdateOutputLevel;
                _astroDimFeature.DimmingLevels.Changed += UpdateOutputLevel;

                RaisePropertyChanged<OutputLevel>(() => ReferenceScheduleOutputLevel);
            }
        }

        TimeValue referenceScheduleTime;
        public TimeValue ReferenceScheduleTime
        {
            get
            {
                return referenceScheduleTime;
            }
            set
            {
                referenceScheduleTime = value;

                // Removing before adding leaves UpdateTime attached once to the newly assigned
                // schedule.
                ReferenceScheduleTime.Changed -= UpdateTime;
                ReferenceScheduleTime.Changed += UpdateTime;

                RaisePropertyChanged<TimeValue>(() => ReferenceScheduleTime);
            }
        }

        public OutputLevel OffRSOutputLevel
        {
            // The off, min and max level sets are read from the feature on each get.
            get => _astroDimFeature.DimmingLevelsOff;
        }

        public OutputLevel MinRSOutputLevel
        {
            get => _astroDimFeature.DimmingLevelsMin;
        }

        public OutputLevel MaxRSOutputLevel
        {
            get => _astroDimFeature.DimmingLevelsMax;
        }

        DateTime realMidnightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);

        /// <summary>
        /// Maps the feature's selected mode number to the matching entry of its mode collection;
        /// returns NotSet when no dimming feature was supplied.
        /// </summary>
        public DimmingMode SelectedDimmingMode
        {
            get
            {
                if (_dimmingFeature != null)
                {
                    var selectedDimmingMode = _dimmingFeature.ModesCollection.Find(x => (int)x == _dimmingFeature.SelectedDimmingMode);
                    return selectedDimmingMode;
                }
                else
                {
                    return DimmingMode.NotSet;
                }

            }
        }

        void OnChangeAstroDimMode(SelectedAstroModeEvent ev)
        {
            var mode = ev.Mode;

            // The handler reacts only when the mode differs. The new mode is written to the
            // feature through AstroBasedMode before the schedule is reset to the feature's
            // defaults.
            if (AstroBasedMode != mode)
            {
                Logger.Trace("User Input: Feature = {0}, Property = {1}, SetValue = {2}", Title, nameof(AstroBasedMode), mode.ToString());

                AstroBasedMode = mode;

                if (mode == AstroDimMode.AstroBased)
                {
                    SetAstroBasedRSTimeToDefault();
                }
                else
                {
                    SetTimeBasedRSTimeToDefault();
                }
            }
        }

        /// <summary>
        /// Mirrors the time-based reset, except that the null case builds an astro-based schedule
        /// first. A location change also calls this, so the schedule returns to its defaults.
        /// </summary>
        void SetAstroBasedRSTimeToDefault()
        {
            if (ReferenceScheduleTime == null)
                InitialiseReferenceScheduleAstroBasedTime();

            var time = _astroDimFeature.GetDefaultReferenceScheduleTime();
            ReferenceScheduleTime = time;

            RaisePropertyChanged(() => ReferenceScheduleTime);
        }

        public double PhysicalMinValue
        {
            get
            {
                // Returns 0 when no operating current feature was supplied.
                if (_operatingCurrentFeature != null)
                {
                    return _operatingCurrentFeature.PhysicalMinLevel;
                }
                else
                {
                    return 0;
                }
            }
        }

        public AstroDimMode AstroBasedMode
        {
            get
            {
                // The mode is read from and written to the feature itself, so the view model holds
                // no copy of it.
                return _astroDimFeature.AstroDimMode;
            }
            set
            {
                _astroDimFeature.AstroDimMode = value;
                RaisePropertyChanged(() => AstroBasedMode);
            }
        }

        public int MaxDimmingRange
        {
            get
            {
                return (int)_astroDimFeature.MaxDimmingRange;
            }
        }

        public int MinDimmingRange
        {
            get
            {
                return (int)_astroDimFeature.MinDimmingRange;
            }
        }

        /// <summary>
        /// Revalidates points 2 to 5 as a chain. Points 3, 4 and 5 are each placed with
        /// GetValidTime against the already corrected point before them, so a push ripples forward.
        /// If the last point ends on a date other than today in the AM, it is clamped to 23:59
        /// today. Its overshoot, resetTime, is then used to pull the earlier points back.
        /// </summary>
        void ValidateTimeBasedTimeLevels()
        {
            var requiredTimeStamp = _astroDimFeature.MinimumDifferencesInTime;
            var first = ReferenceScheduleTime.Element2;
            var second = ReferenceScheduleTime.Element3;
            var third = ReferenceScheduleTime.Element4;
            var firstTime = GetValidTime(requiredTimeStamp, first, second);
            var secondTime = GetValidTime(requiredTimeStamp, firstTime, third);
            var fouthTime = GetValidTime(requiredTimeStamp, secondTime, ReferenceScheduleTime.Element5);


            // Example: required 30 min, point 4 at 23:40 and point 5 at 23:50 today. Point 5
            // becomes 00:10 tomorrow, so resetTime is 11 min and point 5 is clamped to 23:59. Its
            // 19 min gap to point 4 fails and has a positive minute part, so point 4 moves back 11
            // min to 23:29.
            if (fouthTime.Date != DateTime.Now.Date && fouthTime.ToString("tt", CultureInfo.InvariantCulture).Contains("AM"))
            {
                var defaultTime = "23:59";
                var resetTime = fouthTime.Subtract(DateTime.Parse(defaultTime));


                fouthTime = fouthTime.Subtract(resetTime);
                var eq = fouthTime.Subtract(secondTime);

                if (eq < requiredTimeStamp)
                {
                    // When the gap's minute component is positive, the earlier point moves back by
                    // the overshoot; otherwise it is placed exactly one required gap before the
                    // later point.
                    if (eq.Minutes > 0)
                    {
                        secondTime = secondTime.Subtract(resetTime);
                    }
                    else
                    {
                        secondTime = fouthTime.Subtract(requiredTimeStamp);
                    }

                }

                var optimizedEq = secondTime.Subtract(firstTime);

                if (optimizedEq < requiredTimeStamp)
                {

                    if (optimizedEq.Minutes > 0)
                    {
                        firstTime = firstTime.Subtract(resetTime);
                    }
                    else
                    {
                        firstTime = secondTime.Subtract(requiredTimeStamp);
                    }

                }

                // Point 2 is moved only here, in the clamping case; otherwise it is written back
                // as read.
                var threeEq = firstTime.Subtract(first);

                if (threeEq < requiredTimeStamp)
                {
                    if (threeEq.Minutes > 0)
                    {
                        first = firstTime.Subtract(resetTime);
                    }
                    else
                    {
                        first = firstTime.Subtract(requiredTimeStamp);
                    }
                };


            }

            // Changed is detached while the four points are assigned, so these writes do not run
            // UpdateTime's single-point checks. The feature is then updated once with the whole
            // schedule.
            ReferenceScheduleTime.Changed -= UpdateTime;
            ReferenceScheduleTime.Element2 = first;
            ReferenceScheduleTime.Element3 = firstTime;
            ReferenceScheduleTime.Element4 = secondTime;
            ReferenceScheduleTime.Element5 = fouthTime;
            ReferenceScheduleTime.Changed += UpdateTime;
            _astroDimFeature.UpdateDimDurationToDataModel(ReferenceScheduleTime);
        }

        /// <summary>
        /// Uses the same chain as the time-based version, but the clamp applies when the last point
        /// lands on another date in the PM, and the ceiling is 11:59 on the day after today.
        /// </summary>
        void ValidateAstroBasedTimeLevels()
        {
            var requiredTimeStamp = _astroDimFeature.MinimumDifferencesInTime;
            var first = ReferenceScheduleTime.Element2;
            var second = ReferenceScheduleTime.Element3;
            var third = ReferenceScheduleTime.Element4;
            var firstTime = GetValidTime(requiredTimeStamp, first, second);
            var secondTime = GetValidTime(requiredTimeStamp, firstTime, third);
            var fouthTime = GetValidTime(requiredTimeStamp, secondTime, ReferenceScheduleTime.Element5);

            // strip time only from limit time in AM
            if (fouthTime.Date != DateTime.Now.Date && fouthTime.ToString("tt", CultureInfo.InvariantCulture).Contains("PM"))
            {
                var defaultTime = "11:59";
                // Example: required 30 min and point 5 pushed to 12:20 tomorrow give a resetTime
                // of 21 min and a clamped point 5 of 11:59 tomorrow. Earlier points are then
                // pulled back as in the time-based version.
                var resetTime = fouthTime.Subtract(DateTime.Parse(defaultTime).AddDays(1));


                fouthTime = fouthTime.Subtract(resetTime);
                var eq = fouthTime.Subtract(secondTime);

                if (eq < requiredTimeStamp)
                {
                    if (eq.Minutes > 0)
                    {
                        secondTime = secondTime.Subtract(resetTime);
                    }
                    else
                    {
                        secondTime = fouthTime.Subtract(requiredTimeStamp);
                    }

                }

                var optimizedEq = secondTime.Subtract(firstTime);

                if (optimizedEq < requiredTimeStamp)
                {

                    if (optimizedEq.Minutes > 0)
                    {
                        firstTime = firstTime.Subtract(resetTime);
                    }
                    else
                    {
                        firstTime = secondTime.Subtract(requiredTimeStamp);
                    }

                }

                var threeEq = firstTime.Subtract(first);

                if (threeEq < requiredTimeStamp)
                {
                    if (threeEq.Minutes > 0)
                    {
                        first = firstTime.Subtract(resetTime);
                    }
                    else
                    {
                        first = firstTime.Subtract(requiredTimeStamp);
                    }
                };
            };

            ReferenceScheduleTime.Changed -= UpdateTime;
            ReferenceScheduleTime.Element2 = first;
            ReferenceScheduleTime.Element3 = firstTime;
            ReferenceScheduleTime.Element4 = secondTime;
            ReferenceScheduleTime.Element5 = fouthTime;

            ReferenceScheduleTime.Changed += UpdateTime;
            _astroDimFeature.UpdateDimDurationToDataModel(ReferenceScheduleTime);
        }

        /// <summary>
        /// Returns currentTimeLevel when it is more than astroTimeStamp after prevTimeLevel,
        /// otherwise prevTimeLevel plus astroTimeStamp. For a non-negative stamp, the sign test on
        /// Minutes leads to the same result as the final branch. Example: stamp 30 min, prev 22:00
        /// and current 22:10 give 22:30, while a current of 22:40 is kept.
        /// </summary>
        DateTime GetValidTime(TimeSpan astroTimeStamp, DateTime prevTimeLevel, DateTime currentTimeLevel)
        {
            var validTime = currentTimeLevel.Subtract(prevTimeLevel);
            if (validTime.Minutes < 0)
            {
                return prevTimeLevel.Add(astroTimeStamp);
            }
            else if (validTime > astroTimeStamp)
            {

                return currentTimeLevel;

            }
            else
            {

                return prevTimeLevel.Add(astroTimeStamp);
            }
        }

        public ICommand SetTimeCommand { get; set; }

        public ICommand ValidateOutputValue1 { get; set; }
        public ICommand ValidateOutputValue2 { get; set; }
        public ICommand ValidateOutputValue3 { get; set; }
        public ICommand ValidateOutputValue4 { get; set; }
        public ICommand ValidateOutputValue5 { get; set; }

        /// <summary>
        /// Holds the requested state; the public getter also requires IsEditable.
        /// </summary>
        bool isTimeEnabled { get; set; }

        public bool IsTimeEnabled
        {
            get
            {
                return isTimeEnabled && IsEditable;
            }
            set
            {
                isTimeEnabled = value;
                RaisePropertyChanged(() => IsTimeEnabled);
            }
        }

        /// <summary>
        /// Ignored while time editing is disabled. The popup gets a copy of the schedule with
        /// UpdateTime attached. Each edit in the popup is therefore checked and written into this
        /// view model's schedule rather than into the copy, and the held values serve as the
        /// fallback that the step checks return.
        /// </summary>
        void OnSetTimeCommand(int itemSelected)
        {
            if (!IsTimeEnabled)
                return;

            var tempTime = new TimeValue();
            ReferenceScheduleTime.CopyTo(tempTime);

            tempTime.Changed -= UpdateTime;
            tempTime.Changed += UpdateTime;

            // TimeItemSelected tells the popup which point to edit; DefaultValue is the current
            // time.
            this.MyShowViewModel<DimmingTimeViewModel>(RequestType.Popup, new SetDimmingTimeParameter(true)
            {
                TimeItemSelected = itemSelected,
                TimeValues = tempTime,
                DefaultValue = DateTime.Now
            });
        }

        /// <summary>
        /// Runs on a task started with Task.Factory.StartNew, so the command returns before the
        /// write. The feature's validated value for the index is cast to int and stored back at the
        /// same index.
        /// </summary>
        void OnValidateOutputValue(int outputLevel)
        {
            Task.Factory.StartNew(() =>
            {
                ReferenceScheduleOutputLevel[outputLevel] = (int)_astroDimFeature.ValidateRangeOutputLevel(outputLevel);
            });

        }

        void OnValidateOutputValue1()
        {
            OnValidateOutputValue(1);
        }

        void OnValidateOutputValue2()
        {
            OnValidateOutputValue(2);
        }

        void OnValidateOutputValue3()
        {
            OnValidateOutputValue(3);
        }

        void OnValidateOutputValue4()
        {
            OnValidateOutputValue(4);
        }

        void OnValidateOutputValue5()
        {
            OnValidateOutputValue(5);
        }

        /// <summary>
        /// Any location change resets the schedule to the feature's defaults, whatever the current
        /// mode.
        /// </summary>
        void OnChangeAstroLocation(SelectedAstroLocationEvent ev)
        {
            SetAstroBasedRSTimeToDefault();
        }

        void OnChangeOperatingMode(SelectedOperatingModeEvent ev)
        {
            OperatingModeEnum = ev.Mode;
            // The Constant and Statistical operating modes disable both the feature and time
            // editing; any other mode enables both.
            if (ev.Mode == OperatingModeEnum.Constant || ev.Mode == OperatingModeEnum.Statistical)
            {
                IsEnabled = false;
                IsTimeEnabled = false;
            }
            else
            {
                IsEnabled = true;
                IsTimeEnabled = true;
            }

            RaisePropertyChanged("OperatingModeEnum");
        }

        //CLASS 

        public class SetDimmingTimeParameter : BaseViewModelParameter
        {
            /// <summary>
            /// Carries the point index, the schedule copy and a default time to the time popup; the
            /// flag is passed on to the base parameter.
            /// </summary>
            public SetDimmingTimeParameter(bool isModal) : base(isModal) { }

            public int TimeItemSelected { get; set; }

            public TimeValue TimeValues { get; set; }

            public DateTime DefaultValue { get; set; }
        }
    }
}
