/*
 * View model for the astro-dimming page, which binds a schedule of switching times (TimeValue) and
 * dimming output levels (OutputLevel) held by the astro-dim feature. Whenever an entry of the
 * bound schedule, or of a copy given to the time popup, raises Changed, UpdateTime detaches
 * itself, corrects that entry against the feature's minimum gap using mode-specific rules, writes
 * the corrected entry into the bound schedule, pushes it to the data model and reattaches.
 * Messenger events for mode, location and fade-time changes reset or revalidate the whole
 * schedule. Cleanup must run when the page goes away to drop the message registrations.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using LocalizationResourceManager.Maui;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class AstroDimViewModel : BaseFeatureViewModel
{
    /// <summary>
    /// Parameter object handed to the time-picker popup: the index of the schedule entry being
    /// edited, a separate copy of the schedule whose Changed event feeds UpdateTime, and the value
    /// the picker starts from.
    /// </summary>
    public class SetDimmingTimeParameter : BaseViewModelParameter
    {
        public SetDimmingTimeParameter(bool isModal) : base(isModal)
        {
        }

        public int TimeItemSelected
        { get; set; }

        public TimeValue TimeValues
        { get; set; }

        public DateTime DefaultValue
        { get; set; }
    }

    private IDimmingModeData _dimmingFeature;
    private IAstroDimFeature _astroDimFeature;
    private IOperatingCurrentFeature _operatingCurrentFeature;
    private readonly INavigationService _navigationService;

    /// <summary>
    /// Backing fields for the two bound properties; the time field is also read directly by the
    /// validators as the value to fall back on when a correction is impossible.
    /// </summary>
    OutputLevel referenceScheduleOutputLevel;
    TimeValue referenceScheduleTime;
    /// <summary>
    /// Midnight (00:00) of the date on which the view model was constructed.
    /// </summary>
    DateTime realMidnightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);

    /// <summary>
    /// Order matters: commands are created first, then Bind4DimDataModelToUI assigns the schedule
    /// (which attaches UpdateTime), and only then are messages subscribed, so events never arrive
    /// before the schedule exists. If the feature's mode is neither time-based nor astro-based, the
    /// schedule stays null.
    /// </summary>
    public AstroDimViewModel(IAstroDimFeature astroDimFeature, IDimmingModeData dimmingModeFeature, IOperatingCurrentFeature operatingCurrentFeature, IKeyService keyService, INavigationService navigationService) : base(keyService)
    {
        Title = new LocalizedString(() => AppResources.F_NavigationDimming ?? "");

        _navigationService = navigationService;
        _astroDimFeature = astroDimFeature;
        _dimmingFeature = dimmingModeFeature;
        _operatingCurrentFeature = operatingCurrentFeature;
        IsEnabled = astroDimFeature.Info.IsEnabled;
        Lock = astroDimFeature.Info.Lock;

        InitialiseCommands();
        Bind4DimDataModelToUI();
        SubscribeToMessages();
    }

    /// <summary>
    /// Unregisters the messenger handlers before base cleanup; without this the view model keeps
    /// receiving mode and location events after the page is gone.
    /// </summary>
    public override Task Cleanup()
    {
        UnsubscribeToMessages();
        return base.Cleanup();
    }

    private void InitialiseCommands()
    {
        ValidateOutputValue1 = new Command(OnValidateOutputValue1);
        ValidateOutputValue2 = new Command(OnValidateOutputValue2);
        ValidateOutputValue3 = new Command(OnValidateOutputValue3);
        ValidateOutputValue4 = new Command(OnValidateOutputValue4);
        ValidateOutputValue5 = new Command(OnValidateOutputValue5);
    }

    /// <summary>
    /// Each registration is keyed on this instance, so UnsubscribeToMessages can remove them per
    /// message type. A fade-time change revalidates every level; a mode or location change replaces
    /// the schedule with defaults.
    /// </summary>
    private void SubscribeToMessages()
    {
        WeakReferenceMessenger.Default.Register<ChangedAstroDimFadeTimeEvent>(this, (r, m) =>
        {
            ValidateTimeLevels();
        });

        WeakReferenceMessenger.Default.Register<SelectedAstroModeEvent>(this, (r, m) =>
        {
            OnChangeAstroDimMode(m);
        });

        WeakReferenceMessenger.Default.Register<SelectedAstroLocationEvent>(this, (r, m) =>
        {
            OnChangeAstroLocation(m);
        });
    }

    private void UnsubscribeToMessages()
    {
        WeakReferenceMessenger.Default.Unregister<ChangedAstroDimFadeTimeEvent>(this);
        WeakReferenceMessenger.Default.Unregister<SelectedAstroModeEvent>(this);
        WeakReferenceMessenger.Default.Unregister<SelectedAstroLocationEvent>(this);
    }

    /// <summary>
    /// Replaces the bound schedule with the feature's time-based default; going through the
    /// property setter moves the UpdateTime subscription onto the new object.
    /// </summary>
    void SetTimeBasedRSTimeToDefault()
    {
        if (ReferenceScheduleTime == null)
            InitialiseReferenceScheduleTimeBasedTime();
        var timeValue = _astroDimFeature.GetTimeBasedReferenceScheduleTime();

        ReferenceScheduleTime = timeValue;
        OnPropertyChanged(nameof(ReferenceScheduleTime));
    }

    void InitialiseReferenceScheduleTimeBasedTime()
    {
        ReferenceScheduleTime = (_astroDimFeature.GetTimeBasedReferenceScheduleTime());
    }

    void InitialiseReferenceScheduleAstroBasedTime()
    {
        ReferenceScheduleTime = (_astroDimFeature.GetAstroBasedReferenceScheduleTime());
    }

    /// <summary>
    /// Changed handler: number is the index of the changed entry and sender is the schedule that
    /// changed, either the bound one or the popup's copy. The corrected value is always written
    /// into the bound schedule, so popup edits reach the UI only through this path.
    /// </summary>
    void UpdateTime(object sender, int number)
    {
        // Detach first so the write into the bound schedule below cannot re-enter this handler; it
        // is reattached at the end.
        ReferenceScheduleTime.Changed -= UpdateTime;

        if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
            ReferenceScheduleTime[number] = ValidateTimeBaseTimeStepIncrement(_astroDimFeature.MinimumDifferencesInTime, (TimeValue)sender, number);
        else if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
            ReferenceScheduleTime[number] = ValidateAstroBasedTimeStepIncrement(_astroDimFeature.MinimumDifferencesInTime, (TimeValue)sender, number);

        OnPropertyChanged(nameof(ReferenceScheduleTime));
        // Runs in every mode, so with neither mode set the entry is left uncorrected but still
        // pushed to the data model.
        _astroDimFeature.UpdateDimDurationToDataModel(ReferenceScheduleTime);

        ReferenceScheduleTime.Changed += UpdateTime;
    }

    /// <summary>
    /// Astro-based rules: entry 2 is checked only against the following entry and a noon lower
    /// bound, entry 5 only against the preceding entry and an upper bound, and every other index
    /// against both neighbours.
    /// </summary>
    DateTime ValidateAstroBasedTimeStepIncrement(TimeSpan requiredTimeStamp, TimeValue sender, int time)
    {
        if (time == 2)
            return ValidateTimeStep2Increment(requiredTimeStamp, sender, time);

        if (time == 5)
            return ValidateTimeStep5Increment(requiredTimeStamp, sender, time);

        return ValidateTimeStepIncrement(requiredTimeStamp, sender, time);
    }

    /// <summary>
    /// Keeps the last entry at least one step after the previous one while it stays before the
    /// upper bound. Example with a 30-minute step: previous 05:00, current 05:10 gives a 10-minute
    /// gap, and with hours of room left before the bound the result is 05:30.
    /// </summary>
    DateTime ValidateTimeStep5Increment(TimeSpan requiredTimeStamp, TimeValue sender, int time)
    {
        var prevTimeLevel = sender[time - 1];
        var currentTimeLevel = sender[time];
        // DateTime.Parse("11:59") yields 11:59 in the morning of today's date, so this bound is
        // 11:59 in the morning of tomorrow.
        var midNightTime = DateTime.Parse("11:59").AddDays(1);

        TimeSpan timestampInCurrentDay = currentTimeLevel.Subtract(prevTimeLevel);
        TimeSpan timestampInNextDay = midNightTime.Subtract(prevTimeLevel);

        // Entries at or before the previous one, or beyond the bound, fall through and are
        // returned unchanged.
        if (prevTimeLevel < currentTimeLevel && currentTimeLevel <= midNightTime)
        {
            if (timestampInCurrentDay >= requiredTimeStamp)
                return currentTimeLevel;
            else
            {
                // Both conditions return the same value, so in effect the entry is moved to
                // previous plus step whenever more than one step remains before the bound;
                // otherwise the stored entry is restored.
                if (timestampInNextDay >= TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                    return prevTimeLevel.Add(requiredTimeStamp);
                else if (timestampInNextDay > TimeSpan.FromTicks(requiredTimeStamp.Ticks))
                    return prevTimeLevel.Add(requiredTimeStamp);
                else
                    return referenceScheduleTime[time];
            }
        }
        return currentTimeLevel;
    }

    /// <summary>
    /// Keeps the first astro entry at least one step before the next one while it lies between
    /// today's noon and that next entry. Example with a 30-minute step: current 18:50, next 19:00
    /// gives 10 minutes, next minus noon is 7 hours, so the result is 18:30.
    /// </summary>
    DateTime ValidateTimeStep2Increment(TimeSpan requiredTimeStamp, TimeValue sender, int time)
    {
        var nextTimeLevel = sender[time + 1];
        var currentTimeLevel = sender[time];
        var midNightTime = DateTime.Parse("12:00");

        TimeSpan timestampInCurrentDay = nextTimeLevel.Subtract(currentTimeLevel);
        TimeSpan timestampInNextDay = nextTimeLevel.Subtract(midNightTime);

        if (midNightTime <= currentTimeLevel && currentTimeLevel < nextTimeLevel)
        {
            if (timestampInCurrentDay >= requiredTimeStamp)
                return currentTimeLevel;
            else
            {
                // Shifting back is allowed only if next minus step is still no earlier than noon;
                // otherwise the stored entry is restored.
                if (timestampInNextDay >= TimeSpan.FromTicks(requiredTimeStamp.Ticks))
                    return nextTimeLevel.Subtract(requiredTimeStamp);
                else
                    return referenceScheduleTime[time];
            }
        }
        return currentTimeLevel;
    }

    /// <summary>
    /// Middle-entry rule for astro mode. Midnight crossings are detected from the invariant AM/PM
    /// designator of each neighbour instead of the dates.
    /// </summary>
    DateTime ValidateTimeStepIncrement(TimeSpan requiredTimeStamp, TimeValue sender, int time)
    {
        var currentTimeLevel = sender[time];
        var prevTimeLevel = sender[time - 1];
        var nextTimeLevel = sender[time + 1];
        var calculatedTimeCurrentLevel = new TimeSpan(0, 0, 0, 0, 0);
        var calculatedTimeNextLevel = new TimeSpan(0, 0, 0, 0, 0);
        // Invariant culture ensures "tt" yields AM or PM even when the device culture uses other
        // designators or none.
        string timeStepCurrentLevel = currentTimeLevel.ToString("tt", CultureInfo.InvariantCulture);
        string timeStepPreviousLevel = prevTimeLevel.ToString("tt", CultureInfo.InvariantCulture);
        string timeStepNextLevel = nextTimeLevel.ToString("tt", CultureInfo.InvariantCulture);

        TimeSpan timestampInCurrentDay = currentTimeLevel.Subtract(prevTimeLevel);
        TimeSpan timestampInNextDay = nextTimeLevel.Subtract(currentTimeLevel);

        //If all times are in same day
        if ((timeStepPreviousLevel.Contains("PM") && timeStepCurrentLevel.Contains("PM") && timeStepNextLevel.Contains("PM")) ||
             (timeStepPreviousLevel.Contains("AM") && timeStepCurrentLevel.Contains("AM") && timeStepNextLevel.Contains("AM")))
        {
            // With a 30-minute step: previous 20:00, current 21:00, next 21:10 gives 60 and 10
            // minutes, and the 60-minute gap holds two steps, so the result is 21:10 - 30 = 20:40.
            if (timestampInCurrentDay > requiredTimeStamp)
            {
                if (timestampInNextDay > requiredTimeStamp)
                    return currentTimeLevel;
                else
                {
                    if (new TimeSpan(0, timestampInCurrentDay.Hours, timestampInCurrentDay.Minutes, 0, 0) >= TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                        return nextTimeLevel.Subtract(requiredTimeStamp);
                    else
                        return referenceScheduleTime[time];
                }
            }
            // Reached when the gap to the previous entry is not above the step: the entry is
            // pushed to previous plus step.
            return prevTimeLevel.Add(requiredTimeStamp);
        }
        // Time period exceeds(PM to AM) after current level
        else if (timeStepPreviousLevel.Contains("PM") && timeStepCurrentLevel.Contains("PM") && timeStepNextLevel.Contains("AM"))
        {
            // When the next entry lies past midnight on the same date, its difference is negative;
            // adding 23 hours and 60 minutes adds 24 hours. Example: current 23:00, next 01:00
            // gives -22 hours, which becomes 2 hours.
            calculatedTimeCurrentLevel = new TimeSpan(0, timestampInCurrentDay.Hours, timestampInCurrentDay.Minutes, 0, 0);
            calculatedTimeNextLevel = new TimeSpan(0, 23 + timestampInNextDay.Hours, 60 + timestampInNextDay.Minutes, 0, 0);
        }
        // Time period exceeds(PM to AM) before current level
        else if (timeStepPreviousLevel.Contains("PM") && timeStepCurrentLevel.Contains("AM") && timeStepNextLevel.Contains("AM"))
        {
            // Same 24-hour wrap, applied to the gap from a PM previous entry to an AM current
            // entry.
            calculatedTimeCurrentLevel = new TimeSpan(0, 23 + timestampInCurrentDay.Hours, 60 + timestampInCurrentDay.Minutes, 0, 0);
            calculatedTimeNextLevel = new TimeSpan(0, timestampInNextDay.Hours, timestampInNextDay.Minutes, 0, 0);
        }
        // For any other designator mix (for example AM, PM, PM) both spans remain zero, so with a
        // positive step the method returns previous plus step.
        if (calculatedTimeCurrentLevel > requiredTimeStamp)
        {
            if (calculatedTimeNextLevel > requiredTimeStamp)
                return currentTimeLevel;
            else
            {
                // This condition wraps the previous-to-current span by 24 hours in both crossing
                // cases before comparing it with two steps.
                if (new TimeSpan(0, 23 + timestampInCurrentDay.Hours, 60 + timestampInCurrentDay.Minutes, 0, 0) >= TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                    return nextTimeLevel.Subtract(requiredTimeStamp);
                else
                    return referenceScheduleTime[time];
            }
        }
        return prevTimeLevel.Add(requiredTimeStamp);
    }

    /// <summary>
    /// Time-based rule for one entry: it must be more than one step after the previous entry and,
    /// except for entry 5, more than one step before the next entry. Example with a 30-minute step:
    /// previous 22:00, current 22:20 gives 20 minutes, so the result is 22:30.
    /// </summary>
    DateTime ValidateTimeBaseTimeStepIncrement(TimeSpan requiredTimeStamp, TimeValue sender, int time)
    {
        var currentTimeLevel = sender[time];
        var prevTimeLevel = sender[time - 1];
        var nextTimeLevel = sender[time + 1];
        TimeSpan timestampInCurrentDay = currentTimeLevel.Subtract(prevTimeLevel);
        TimeSpan timestampInNextDay = nextTimeLevel.Subtract(currentTimeLevel);
        TimeSpan timestampBetweenPrevAndNext = nextTimeLevel.Subtract(prevTimeLevel);
        // Entry 5 is accepted as soon as it clears the previous entry; the next entry is not
        // checked.
        if (time == 5 && timestampInCurrentDay > requiredTimeStamp)
            return currentTimeLevel;
        else if (timestampInCurrentDay > requiredTimeStamp)
        {
            if (timestampInNextDay > requiredTimeStamp)
                return currentTimeLevel;
            else
            {
                // Shifting back to next minus step is allowed only if previous and next are at
                // least two steps apart (the comparison drops seconds); otherwise the stored entry
                // is restored. Example: previous 22:00, current 23:00, next 23:20 gives 80
                // minutes, so the result is 22:50.
                if (new TimeSpan(0, timestampBetweenPrevAndNext.Hours, timestampBetweenPrevAndNext.Minutes, 0, 0) >= TimeSpan.FromTicks(requiredTimeStamp.Ticks * 2))
                    return nextTimeLevel.Subtract(requiredTimeStamp);
                else
                    return referenceScheduleTime[time];
            }
        }
        return prevTimeLevel.Add(requiredTimeStamp);
    }

    /// <summary>
    /// Revalidates the whole schedule after a fade-time change, using the routine for the current
    /// mode.
    /// </summary>
    void ValidateTimeLevels()
    {
        if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
            ValidateAstroBasedTimeLevels();
        if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
            ValidateTimeBasedTimeLevels();
    }

    /// <summary>
    /// Raised by the feature's dimming levels; re-notifies the bound output-level property so the
    /// view refreshes.
    /// </summary>
    void UpdateOutputLevel(object sender, int e)
    {
        OnPropertyChanged(nameof(ReferenceScheduleOutputLevel));
    }

    /// <summary>
    /// Loads the schedule matching the feature's mode and the feature's dimming levels into the
    /// bound properties, then enables time editing.
    /// </summary>
    void Bind4DimDataModelToUI()
    {
        if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
            InitialiseReferenceScheduleTimeBasedTime();
        else if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
            InitialiseReferenceScheduleAstroBasedTime();

        ReferenceScheduleOutputLevel = _astroDimFeature.DimmingLevels;
        IsTimeEnabled = true;
    }

    /// <summary>
    /// The setter attaches UpdateOutputLevel to the feature's DimmingLevels rather than to the
    /// assigned value; removing before adding keeps exactly one subscription across repeated sets.
    /// </summary>
    public OutputLevel ReferenceScheduleOutputLevel
    {
        get => referenceScheduleOutputLevel;
        set
        {
            referenceScheduleOutputLevel = value;
            _astroDimFeature.DimmingLevels.Changed -= UpdateOutputLevel;
            _astroDimFeature.DimmingLevels.Changed += UpdateOutputLevel;
            OnPropertyChanged(nameof(ReferenceScheduleOutputLevel));
        }
    }

    /// <summary>
    /// The value must be non-null because the setter attaches UpdateTime to it at once; detaching
    /// before attaching prevents duplicate handlers when the same object is assigned again.
    /// </summary>
    public TimeValue ReferenceScheduleTime
    {
        get => referenceScheduleTime;
        set
        {
            referenceScheduleTime = value;
            ReferenceScheduleTime.Changed -= UpdateTime;
            ReferenceScheduleTime.Changed += UpdateTime;
            OnPropertyChanged(nameof(ReferenceScheduleTime));
        }
    }

    public ICommand ValidateOutputValue1 { get; set; }

    public ICommand ValidateOutputValue2 { get; set; }

    public ICommand ValidateOutputValue3 { get; set; }

    public ICommand ValidateOutputValue4 { get; set; }

    public ICommand ValidateOutputValue5 { get; set; }

    public OutputLevel OffRSOutputLevel => _astroDimFeature.DimmingLevelsOff;

    public OutputLevel MinRSOutputLevel => _astroDimFeature.DimmingLevelsMin;

    public OutputLevel MaxRSOutputLevel => _astroDimFeature.DimmingLevelsMax;

    /// <summary>
    /// Without a dimming-mode feature this reports AstroDim; otherwise it returns the collection
    /// entry whose integer value equals the selected mode.
    /// </summary>
    public DimmingMode SelectedDimmingMode
    {
        get
        {
            if (_dimmingFeature != null)
                return _dimmingFeature.ModesCollection.Find(x => (int)x == _dimmingFeature.SelectedDimmingMode);
            else
                return DimmingMode.AstroDim;
        }
    }

    /// <summary>
    /// Events carrying the current mode are ignored, so edited times survive a repeated selection.
    /// The new mode is written to the feature before the schedule is replaced with that mode's
    /// defaults.
    /// </summary>
    private void OnChangeAstroDimMode(SelectedAstroModeEvent ev)
    {
        var mode = ev.Mode;
        if (AstroBasedMode != mode)
        {
            AstroBasedMode = mode;
            if (mode == AstroDimMode.AstroBased)
                SetAstroBasedRSTimeToDefault();
            else
                SetTimeBasedRSTimeToDefault();
        }
    }

    /// <summary>
    /// Astro-based counterpart of SetTimeBasedRSTimeToDefault; it also runs on every location
    /// change.
    /// </summary>
    private void SetAstroBasedRSTimeToDefault()
    {
        if (ReferenceScheduleTime == null)
            InitialiseReferenceScheduleAstroBasedTime();
        var timeValue = _astroDimFeature.GetAstroBasedReferenceScheduleTime();

        ReferenceScheduleTime = timeValue;
        OnPropertyChanged(nameof(ReferenceScheduleTime));
    }

    /// <summary>
    /// Falls back to 0 when no operating-current feature is present.
    /// </summary>
    public double PhysicalMinValue => _operatingCurrentFeature != null ? _operatingCurrentFeature.PhysicalMinLevel : 0d;

    /// <summary>
    /// Reads and writes straight through to the feature, so the mode shown is always the model's
    /// mode.
    /// </summary>
    public AstroDimMode AstroBasedMode
    {
        get => _astroDimFeature.AstroDimMode;
        set
        {
            _astroDimFeature.AstroDimMode = value;
            OnPropertyChanged(nameof(AstroBasedMode));
        }
    }

    public int MaxDimmingRange => (int)_astroDimFeature.MaxDimmingRange;

    public int MinDimmingRange => (int)_astroDimFeature.MinDimmingRange;

    /// <summary>
    /// Chains GetValidTime over entries 2 to 5 so each is at least one step after the one before,
    /// then caps the last entry at 23:59 today and pulls earlier entries back as needed. Entry 2
    /// itself is only changed by the pull-back.
    /// </summary>
    void ValidateTimeBasedTimeLevels()
    {
        var timeStamp = _astroDimFeature.MinimumDifferencesInTime;
        var startNightTime = ReferenceScheduleTime.Element2;
        var sunriseDimTime = ReferenceScheduleTime.Element3;
        var sunriseEndTime = ReferenceScheduleTime.Element4;
        var endNightTime = ReferenceScheduleTime.Element5;

        // Each corrected value feeds the next check, so one early push cascades down the chain.
        var validSunriseStartTime = GetValidTime(timeStamp, startNightTime, sunriseDimTime);
        var validSunriseEndTime = GetValidTime(timeStamp, validSunriseStartTime, sunriseEndTime);
        var validEndNightTime = GetValidTime(timeStamp, validSunriseEndTime, endNightTime);

        // Condition check for  MidNight 12 AM only after that time need to be changed otherwise default 12 AM is assigned

        if (validEndNightTime.Date != DateTime.Now.Date && validEndNightTime.ToString("tt", CultureInfo.InvariantCulture).Contains("AM"))
        {
            // DateTime.Parse("23:59") gives 23:59 today. Example: the chain ends at 00:20
            // tomorrow, the excess is 21 minutes, and the last entry becomes 23:59 today.
            var assignforMidNight = "23:59";
            var excessTimespan = validEndNightTime.Subtract(DateTime.Parse(assignforMidNight));

            validEndNightTime = validEndNightTime.Subtract(excessTimespan);

            // If the cap left too small a gap, the preceding entry moves back by the same excess
            // when the gap's minute part is positive, or to exactly one step before the capped
            // entry otherwise; the next two blocks repeat this one entry further back.
            var endNightDiff = validEndNightTime.Subtract(validSunriseEndTime);

            if (endNightDiff < timeStamp)
            {
                if (endNightDiff.Minutes > 0)
                    validSunriseEndTime = validSunriseEndTime.Subtract(excessTimespan);
                else
                    validSunriseEndTime = validEndNightTime.Subtract(timeStamp);
            }

            var sunRiseEndSunRiseDimDiff = validSunriseEndTime.Subtract(validSunriseStartTime);

            if (sunRiseEndSunRiseDimDiff < timeStamp)
            {
                if (sunRiseEndSunRiseDimDiff.Minutes > 0)
                    validSunriseStartTime = validSunriseStartTime.Subtract(excessTimespan);
                else
                    validSunriseStartTime = validSunriseEndTime.Subtract(timeStamp);
            }

            var sunriseStartNightStart = validSunriseStartTime.Subtract(startNightTime);

            if (sunriseStartNightStart < timeStamp)
            {
                if (sunriseStartNightStart.Minutes > 0)
                    startNightTime = validSunriseStartTime.Subtract(excessTimespan);
                else
                    startNightTime = validSunriseStartTime.Subtract(timeStamp);
            }
        }

        // Detaching before the four writes keeps any Changed events they raise from running
        // UpdateTime on partly updated data; the model is updated once after reattaching.
        ReferenceScheduleTime.Changed -= UpdateTime;
        ReferenceScheduleTime.Element2 = startNightTime;
        ReferenceScheduleTime.Element3 = validSunriseStartTime;
        ReferenceScheduleTime.Element4 = validSunriseEndTime;
        ReferenceScheduleTime.Element5 = validEndNightTime;

        ReferenceScheduleTime.Changed += UpdateTime;
        _astroDimFeature.UpdateDimDurationToDataModel(ReferenceScheduleTime);
    }

    /// <summary>
    /// Astro-based counterpart of ValidateTimeBasedTimeLevels. It applies the same chaining and
    /// pull-back, but caps a last entry that lands on another date in the afternoon.
    /// </summary>
    void ValidateAstroBasedTimeLevels()
    {
        var timeStamp = _astroDimFeature.MinimumDifferencesInTime;
        var startEveningTime = ReferenceScheduleTime.Element2;
        var sunsetStartTime = ReferenceScheduleTime.Element3;
        var sunsetEndTime = ReferenceScheduleTime.Element4;
        var endNightTime = ReferenceScheduleTime.Element5;

        var validSunsetStartTime = GetValidTime(timeStamp, startEveningTime, sunsetStartTime);
        var validSunsetEndTime = GetValidTime(timeStamp, validSunsetStartTime, sunsetEndTime);
        var validNightEndTime = GetValidTime(timeStamp, validSunsetEndTime, endNightTime);

        if (validNightEndTime.Date != DateTime.Now.Date && validNightEndTime.ToString("tt", CultureInfo.InvariantCulture).Contains("PM"))
        {
            // The cap is 11:59 in the morning of tomorrow's date. Example: the chain ends at 12:30
            // tomorrow, the excess is 31 minutes, and the last entry becomes 11:59 tomorrow.
            var assignforMidNight = "11:59";
            var excessTimespan = validNightEndTime.Subtract(DateTime.Parse(assignforMidNight).AddDays(1));

            validNightEndTime = validNightEndTime.Subtract(excessTimespan);

            // Same backward pull as in the time-based routine: by the excess when the minute part
            // of the gap is positive, otherwise to one step before the later entry.
            var endNightDiff = validNightEndTime.Subtract(validSunsetEndTime);

            if (endNightDiff < timeStamp)
            {
                if (endNightDiff.Minutes > 0)
                    validSunsetEndTime = validSunsetEndTime.Subtract(excessTimespan);
                else
                    validSunsetEndTime = validNightEndTime.Subtract(timeStamp);
            }

            var sunsetEndSunsetStartDiff = validSunsetEndTime.Subtract(validSunsetStartTime);

            if (sunsetEndSunsetStartDiff < timeStamp)
            {
                if (sunsetEndSunsetStartDiff.Minutes > 0)
                    validSunsetStartTime = validSunsetStartTime.Subtract(excessTimespan);
                else
                    validSunsetStartTime = validSunsetEndTime.Subtract(timeStamp);
            }

            var sunriseStartNightStart = validSunsetStartTime.Subtract(startEveningTime);

            if (sunriseStartNightStart < timeStamp)
            {
                if (sunriseStartNightStart.Minutes > 0)
                    startEveningTime = validSunsetStartTime.Subtract(excessTimespan);
                else
                    startEveningTime = validSunsetStartTime.Subtract(timeStamp);
            }
        }

        // Handler detached for the bulk write, as in the time-based routine, then the corrected
        // schedule is pushed to the model.
        ReferenceScheduleTime.Changed -= UpdateTime;
        ReferenceScheduleTime.Element2 = startEveningTime;
        ReferenceScheduleTime.Element3 = validSunsetStartTime;
        ReferenceScheduleTime.Element4 = validSunsetEndTime;
        ReferenceScheduleTime.Element5 = validNightEndTime;

        ReferenceScheduleTime.Changed += UpdateTime;
        _astroDimFeature.UpdateDimDurationToDataModel(ReferenceScheduleTime);
    }

    /// <summary>
    /// Returns current when it is more than one step after previous; otherwise returns previous
    /// plus step. The first test looks only at the minutes component, so -30 minutes takes that
    /// branch while exactly -2 hours reaches the last branch. Example with a 30-minute step:
    /// previous 20:00, current 20:15 gives 20:30.
    /// </summary>
    private DateTime GetValidTime(TimeSpan astroTimeStamp, DateTime prevTimeLevel, DateTime currentTimeLevel)
    {
        TimeSpan timestampTime1 = currentTimeLevel.Subtract(prevTimeLevel);

        if (timestampTime1.Minutes < 0)
            return prevTimeLevel.Add(astroTimeStamp);
        else if (timestampTime1 > astroTimeStamp)
            return currentTimeLevel;
        else
            return prevTimeLevel.Add(astroTimeStamp);
    }

    bool isTimeEnabled;
    /// <summary>
    /// Editing is possible only while time editing is switched on and the base class reports the
    /// view model as editable.
    /// </summary>
    public bool IsTimeEnabled
    {
        get => isTimeEnabled && IsEditable;
        set
        {
            isTimeEnabled = value;
            OnPropertyChanged(nameof(IsTimeEnabled));
        }
    }

    /// <summary>
    /// The generated command passes the entry index as a string; int.Parse throws on text that is
    /// not a number.
    /// </summary>
    [RelayCommand]
    private async void OnSetTime(string itemSelected)
    {
        if (!IsTimeEnabled)
            return;
        int time = int.Parse(itemSelected);

        // The popup edits a copy, so the bound schedule changes only through UpdateTime, which
        // corrects each value before storing it.
        var newTime = new TimeValue();
        ReferenceScheduleTime.CopyTo(newTime);

        // Removing before adding keeps the handler from being attached twice to the copy.
        newTime.Changed -= UpdateTime;
        newTime.Changed += UpdateTime;

        var setDimmingTimeParameter = new SetDimmingTimeParameter(true);
        setDimmingTimeParameter.TimeItemSelected = time;
        setDimmingTimeParameter.TimeValues = newTime;
        setDimmingTimeParameter.DefaultValue = DateTime.Now;

        await _navigationService.ShowPopupAsync(typeof(DimmingTimeView), setDimmingTimeParameter);
    }

    /// <summary>
    /// The validated value is computed and written on a thread-pool task, so the write to the
    /// output level and any notifications it raises happen off the calling thread.
    /// </summary>
    private void OnValidateOutputValue(int outputLevel)
    {
        // This method has been set as fire and forget as we do not
        // have to wait for the result and also it limits the UI to have a freeze
        _ = Task.Factory.StartNew(() =>
        {
            // The feature's validated value for this index is cast to long and stored at the same
            // index of the bound output levels.
            ReferenceScheduleOutputLevel[outputLevel] = (long)_astroDimFeature.ValidateRangeOutputLevel(outputLevel);
        });
    }

    /// <summary>
    /// One command per output slot; each forwards its fixed index 1 to 5 to the shared validator.
    /// </summary>
    private void OnValidateOutputValue1()
    {
        OnValidateOutputValue(1);
    }

    private void OnValidateOutputValue2()
    {
        OnValidateOutputValue(2);
    }

    private void OnValidateOutputValue3()
    {
        OnValidateOutputValue(3);
    }

    private void OnValidateOutputValue4()
    {
        OnValidateOutputValue(4);
    }

    private void OnValidateOutputValue5()
    {
        OnValidateOutputValue(5);
    }

    /// <summary>
    /// A new location changes the astro reference, so the schedule is reset to the astro-based
    /// defaults whatever the current mode.
    /// </summary>
    private void OnChangeAstroLocation(SelectedAstroLocationEvent ev)
    {
        SetAstroBasedRSTimeToDefault();
    }
}
