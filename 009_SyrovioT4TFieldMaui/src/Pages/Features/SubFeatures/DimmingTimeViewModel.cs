/*
 * Backs a popup that edits one of six ordered time values held in the SetDimmingTimeParameter
 * passed to ApplyPageParameters. ApplyPageParameters loads the chosen element with its neighbours
 * and seeds the hour and minute. Each change of CurrentHour or CurrentMinutes re-runs validation.
 * Validation places the hour and minute on the parameter's default date, or on the day after it
 * when the time is before the day-change cutoff, then checks the result against the neighbouring
 * times using the rule for the current dimming mode. The outcome sets the status colour and
 * IsButtonEnabled, and the confirm command writes the last validated DateTime back into the
 * selected element before closing the popup.
 */
using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using static Syrovio.T4TField.Maui.Pages.Features.SubFeatures.AstroDimViewModel;
using Color = Microsoft.Maui.Graphics.Color;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

public partial class DimmingTimeViewModel : BaseViewModel, IPageNavigation
{
	/// <summary>
	/// Supplies the dimming mode. It is read once when parameters are applied, for the cutoff and
	/// hint visibility, and again on every validation.
	/// </summary>
	private readonly IAstroDimFeature _astroDimFeature;
	/// <summary>
	/// Its TimeValues are read to load the edited and neighbouring times, and OnConfirm assigns
	/// into them, so whoever holds the same parameter object sees the stored change.
	/// </summary>
	public SetDimmingTimeParameter ClassParameter { get; set; }

	/// <summary>
	/// Drive the previous-time and next-time hints; both are set only in ApplyPageParameters.
	/// </summary>
	[ObservableProperty]
    public bool firstTimeVisible;
    [ObservableProperty]
    public bool lastTimeVisible;
    
	public int currentHour = 0;
    /// <summary>
    /// Times of day earlier than this belong to the day after defaultValue. It is 12:00 in
    /// AstroDimBasedTime mode and otherwise midnight, where no time can fall before it.
    /// </summary>
    private TimeSpan dayChangedTime;
    private DateTime defaultValue;

    /// <summary>
    /// Each set re-validates at once, so in ApplyPageParameters the first check runs with the new
    /// hour and the old minutes; the minutes set that follows gives the final result.
    /// </summary>
    public int CurrentHour
	{
		get { return currentHour; }
		set
		{
            currentHour = value;
            updateCurrentValue();
		    OnPropertyChanged(nameof(CurrentHour));
		}
	}
    /// <summary>
    /// Candidate value built by the latest ValidateTime; OnConfirm stores this rather than
    /// rebuilding it from the hour and minute.
    /// </summary>
    private DateTime dateUpdated;

    public int currentMinutes = 0;
	public int CurrentMinutes
	{
		get { return currentMinutes; }
		set
		{
			currentMinutes = value;
            updateCurrentValue();
            OnPropertyChanged(nameof(CurrentMinutes));
		}
	}

	public string currentTime;
	public string CurrentTime
	{
		get { return currentTime; }
		set
		{
			currentTime = value;
			OnPropertyChanged(nameof(CurrentTime));
		}
	}

	public Color currentTimeStatusColor;
	public Color CurrentTimeStatusColor
	{
		get { return currentTimeStatusColor; }
		set
		{
			currentTimeStatusColor = value;
			OnPropertyChanged(nameof(CurrentTimeStatusColor));
		}
	}

	/// <summary>
	/// 1-based index of the edited element, 1 to 6; any other value makes the element accessors
	/// throw.
	/// </summary>
	public int itemSelected = 0;
	public DimmingTimeViewModel(IAstroDimFeature astroDimFeature)
	{
		_astroDimFeature = astroDimFeature;
	}

    #region TimeValues
    /// <summary>
    /// TimePrev and TimeNext keep DateTime.MinValue from these initializers unless
    /// ApplyPageParameters loads a neighbour; item 1 never loads TimePrev and item 6 never loads
    /// TimeNext.
    /// </summary>
    public DateTime timePrev = new DateTime();
    public DateTime TimePrev
    {
        get { return timePrev; }
        set
        {
            timePrev = value;
            OnPropertyChanged(nameof(TimePrev));
        }
    }
    
    public DateTime timeNext = new DateTime();
    public DateTime TimeNext
    {
        get { return timeNext; }
        set
        {
            timeNext = value;
            OnPropertyChanged(nameof(TimeNext));
        }
    }
    
    public DateTime timeCurrent = new DateTime();
    public DateTime TimeCurrent
    {
        get { return timeCurrent; }
        set
        {
            timeCurrent = value;
            OnPropertyChanged(nameof(TimeCurrent));
        }
    }

	public bool isButtonEnabled = false;

	public bool IsButtonEnabled
	{
		get { return isButtonEnabled; }
		set
		{
			isButtonEnabled = value;
			OnPropertyChanged(nameof(IsButtonEnabled));
		}
	}
    #endregion

    #region Command
    [RelayCommand]
    public void OnClose(CommunityToolkit.Maui.Views.Popup popup)
    {
        popup.Close(null);
    }

    /// <summary>
    /// Stores dateUpdated without checking it again; the validity result is exposed only through
    /// IsButtonEnabled.
    /// </summary>
    [RelayCommand]
    public void OnConfirm(CommunityToolkit.Maui.Views.Popup popup)
    {
        SetDateTimeValue(itemSelected, dateUpdated);
        popup.Close(null);
    }
    #endregion

	public override void Start()
    {
        base.Start();
    }

    #region Other Methods
    private DateTime realMidnightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);

    /// <summary>
    /// Throws if the parameter or its TimeValues is missing, or if the index is outside 1 to 6.
    /// </summary>
    private DateTime GetDateTimeValue(int itemSelected)
    {
        TimeValue timeValue = ClassParameter?.TimeValues ?? throw new Exception("No SetDimmingTimeParameter error");
        switch (itemSelected)
        {
            case 1:
                return timeValue.Element1;
            case 2:
                return timeValue.Element2;
            case 3:
                return timeValue.Element3;
            case 4:
                return timeValue.Element4;
            case 5:
                return timeValue.Element5;
            case 6:
                return timeValue.Element6;
            default:
                throw new Exception("Item Selected Error");
        }
    }

    /// <summary>
    /// Same guards as GetDateTimeValue; returns the value just stored.
    /// </summary>
    private DateTime SetDateTimeValue(int itemSelected, DateTime value)
    {
        TimeValue timeValue = ClassParameter?.TimeValues ?? throw new Exception("No SetDimmingTimeParameter error");
        switch (itemSelected)
        {
            case 1:
                return timeValue.Element1 = value;
            case 2:
                return timeValue.Element2 = value;
            case 3:
                return timeValue.Element3 = value;
            case 4:
                return timeValue.Element4 = value;
            case 5:
                return timeValue.Element5 = value;
            case 6:
                return timeValue.Element6 = value;
            default:
                throw new Exception("Item Selected Error");
        }
    }

    /// <summary>
    /// Strict on both ends, so a time equal to either neighbour is rejected.
    /// </summary>
    bool CheckDateRange(DateTime prev,DateTime curr,DateTime next)
    {
        if (curr.CompareTo(prev) > 0 && curr.CompareTo(next) < 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Example in AstroDimBasedTime mode (cutoff 12:00) with default date D: 03:30 becomes D+1
    /// 03:30, while 18:00 stays D 18:00. The date goes through a short-date string and
    /// Convert.ToDateTime, both using the current culture.
    /// </summary>
    bool ValidateTime()
    {
        TimeSpan newTime = new TimeSpan(CurrentHour, CurrentMinutes, 0);
        DateTime dateValue = defaultValue;
        dateUpdated = new DateTime(this.TimeCurrent.Year, this.TimeCurrent.Month, this.TimeCurrent.Day, CurrentHour, CurrentMinutes, 0);
        if (newTime < dayChangedTime)
        {
            string timeString = string.Format("{0} {1}:00", dateValue.AddDays(1).ToString("d"), this.getTimeString());
            dateUpdated = Convert.ToDateTime(timeString);
        }
        else
        {
            string timeString = string.Format("{0} {1}:00", dateValue.ToString("d"), this.getTimeString());
            dateUpdated = Convert.ToDateTime(timeString);
        }
        // Modes other than TimeBased use the AM/PM-aware rules below.
        if(_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased) 
        {
            return ValidateTimeBasedTime(dateUpdated);
        }
        else
        {
            return ValidateAstroBasedTime(dateUpdated);
        }
    }

    /// <summary>
    /// Items 1 and 6 are accepted as they are, item 2 is compared only to the next time and item 5
    /// only to the previous one; items 3 and 4 must lie between both.
    /// </summary>
    private bool ValidateAstroBasedTime(DateTime newTime)
    {
        if (itemSelected == 1)
        {
            return true;
        }
        if (itemSelected == 2)
        {
            return ValidateTimeInIncreasingOrder(newTime, TimeNext);
        }
        if (itemSelected == 5)
        {
            return ValidateTimeInIncreasingOrder(TimePrev, newTime);
        }
        if (itemSelected == 6)
        {
            return true;
        }
        return ValidateTimeInIncreasingOrder(newTime, TimePrev, TimeNext);
    }

    /// <summary>
    /// Item 6 has no upper neighbour and uses DateTime.MaxValue as its bound; for item 1 TimePrev
    /// is still DateTime.MinValue, so only the next time limits it.
    /// </summary>
    private bool ValidateTimeBasedTime(DateTime newTime)
    {
        return CheckDateRange(TimePrev, newTime, itemSelected == 6 ? DateTime.MaxValue : TimeNext);
    }


    /// <summary>
    /// Equal times fail, times in the same AM/PM half compare full DateTimes, PM followed by AM
    /// passes whatever the dates, and AM followed by PM fails. E.g. 23:00 then 01:00 passes; 09:00
    /// then 15:00 fails.
    /// </summary>
    bool ValidateTimeInIncreasingOrder(DateTime value, DateTime nextStamp)
    {
        if (nextStamp != value)
        {
            string valuePeriod = value.ToString("tt", CultureInfo.InvariantCulture);
            string nextStampPeriod = nextStamp.ToString("tt", CultureInfo.InvariantCulture);

            if (valuePeriod.Contains("PM") && nextStampPeriod.Contains("PM"))
            {
                return (value < nextStamp);
            }
            else if (valuePeriod.Contains("AM") && nextStampPeriod.Contains("AM"))
            {
                return (value < nextStamp);
            }
            else if (valuePeriod.Contains("PM") && nextStampPeriod.Contains("AM"))
            {
                return true;
            }
            else if (valuePeriod.Contains("AM") && nextStampPeriod.Contains("PM"))
            {
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Any two equal stamps fail. When all three share a half, value must lie strictly between.
    /// Across a PM-to-AM change only the pair on the same side is compared, e.g. prev 22:00, value
    /// 23:00, next 02:00 checks just 22:00 &lt; 23:00. PM-AM-PM, AM-PM-AM and the remaining
    /// AM-PM-PM order return false.
    /// </summary>
    public bool ValidateTimeInIncreasingOrder(DateTime value, DateTime prevStamp, DateTime nextStamp)
    {
        if (nextStamp != value && value != prevStamp && prevStamp != nextStamp)
        {
            string valuePeriod = value.ToString("tt", CultureInfo.InvariantCulture);
            string prevStampPeriod = prevStamp.ToString("tt", CultureInfo.InvariantCulture);
            string nextStampPeriod = nextStamp.ToString("tt", CultureInfo.InvariantCulture);

            if (valuePeriod.Contains("PM") && prevStampPeriod.Contains("PM") && nextStampPeriod.Contains("PM"))
            {
                return ((prevStamp < value) && (value < nextStamp));
            }
            else if (prevStampPeriod.Contains("AM") && valuePeriod.Contains("AM") && nextStampPeriod.Contains("AM"))
            {
                return ((prevStamp < value) && (value < nextStamp));
            }
            else if (prevStampPeriod.Contains("PM") && valuePeriod.Contains("AM") && nextStampPeriod.Contains("AM"))
            {
                return (value < nextStamp);
            }
            else if (prevStampPeriod.Contains("PM") && valuePeriod.Contains("PM") && nextStampPeriod.Contains("AM"))
            {
                return (prevStamp < value);
            }
            else if (prevStampPeriod.Contains("AM") && valuePeriod.Contains("AM") && nextStampPeriod.Contains("PM"))
            {
                return value < nextStamp;
            } 
            else if (prevStampPeriod.Contains("PM") && valuePeriod.Contains("AM") && nextStampPeriod.Contains("PM"))
            {
                return false;
            }
            else if (prevStampPeriod.Contains("AM") && valuePeriod.Contains("PM") && nextStampPeriod.Contains("AM"))
            {
                return false;
            }
        }
        return false;
    }
    
	/// <summary>
	/// Runs after every hour or minute change; the colour and button follow the validation result,
	/// and the displayed text is always rebuilt from the hour and minute.
	/// </summary>
	private void updateCurrentValue()
	{
		if (this.ValidateTime())
		{
			this.RightTimeInserted();
		} else {
			this.WrongTimeInserted();
		}
		CurrentTime = getTimeString();
	}

	private void WrongTimeInserted()
	{
		CurrentTimeStatusColor = Styles.SyrovioColor;
		IsButtonEnabled = false;
	}

	private void RightTimeInserted()
	{
		CurrentTimeStatusColor = Styles.DarkGray;
		IsButtonEnabled = true;
	}

	/// <summary>
	/// Zero-pads both parts to two digits, e.g. 7 and 5 give "07:05"; ValidateTime appends ":00"
	/// before parsing.
	/// </summary>
	string getTimeString()
	{
		string cuHour = this.CurrentHour.ToString() + string.Empty;
		string cuMinutes = this.CurrentMinutes.ToString() + string.Empty;
		if (cuHour.Length == 1)
		{
			cuHour = "0" + cuHour;
		}
		if (cuMinutes.Length == 1)
		{
			cuMinutes = "0" + cuMinutes;
		}
		string timeString = cuHour + ":" + cuMinutes;
		return timeString;
    }
    #endregion


    /// <summary>
    /// The parameter, default date, cutoff and neighbours must be set before CurrentHour and
    /// CurrentMinutes, because those setters validate at once. A parameter of another type leaves
    /// ClassParameter null, and GetDateTimeValue then throws.
    /// </summary>
    public void ApplyPageParameters(object parameter)
    {
        ClassParameter = parameter as SetDimmingTimeParameter;

        itemSelected = ClassParameter?.TimeItemSelected ?? 1;
        defaultValue = ClassParameter?.DefaultValue ?? DateTime.Now;
        dayChangedTime = _astroDimFeature.AstroDimMode == AstroDimMode.AstroDimBasedTime ? new TimeSpan(12, 0,0) : new TimeSpan(0, 0 ,0);
        TimeCurrent = GetDateTimeValue(itemSelected);
        if (itemSelected != 1)
        {
            TimePrev = GetDateTimeValue(itemSelected - 1);
        }
        if (itemSelected != 6)
        {
            TimeNext = GetDateTimeValue(itemSelected + 1);
        }

        CurrentHour = TimeCurrent.Hour;
        CurrentMinutes = TimeCurrent.Minute;
        // Replaces the colour set by the validation just run, while IsButtonEnabled keeps that
        // result.
        CurrentTimeStatusColor = Styles.ActivityIndicatorColor;
        CurrentTime = TimeCurrent.ToString("HH:mm");
        // The previous-time hint is hidden for item 1, and for item 2 in AstroDimBasedTime mode;
        // the next-time hint is hidden likewise for item 6, and for item 5 in that mode.
        FirstTimeVisible = (_astroDimFeature.AstroDimMode != AstroDimMode.AstroDimBasedTime || itemSelected != 2) && !(itemSelected == 1);
        LastTimeVisible = (_astroDimFeature.AstroDimMode != AstroDimMode.AstroDimBasedTime || itemSelected != 5) && !(itemSelected == 6);
    }
}
