/*
 * Drives a popup for editing one of six dimming schedule times so that the edited time stays in
 * order with its neighbours. Start reads the selected index and the six times from a
 * SetDimmingTimeParameter, loads the current time and its previous and next neighbours, and seeds
 * the hour and minute values. Every hour or minute change rebuilds a full date-time in
 * ValidateTime and checks it against the neighbours, with rules that depend on astro or time-based
 * mode. The result sets the status color and the button state. Confirm writes the last built value
 * back into the parameter's element and closes the popup, and cancel only closes it.
 */
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using System;
using System.Globalization;
using System.Windows.Input;

using Xamarin.Forms;
using MvvmCross.Commands;
using Rg.Plugins.Popup.Services;
using static Syrovio.T4TField.ViewModels.FeaturesViewModel.AstroDimViewModel;

namespace Syrovio.T4TField.ViewModels
{
    public class DimmingTimeViewModel : BaseViewModel
    {
        private DateTime realMidnightTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);
        private IAstroDimFeature _astroDimFeature;

        /// <summary>
        /// Time of day at which the schedule rolls to the next day, set in Start: 12:00 in astro
        /// mode and 00:00 otherwise. Picked times earlier than it get the day after defaultValue's
        /// date.
        /// </summary>
        private TimeSpan dayChangedTime;
        private DateTime defaultValue;
        /// <summary>
        /// Last date-time built by ValidateTime. OnConfirmTimeCommand stores it as it is, while
        /// IsButtonEnabled records whether it passed validation.
        /// </summary>
        private DateTime dateUpdated;
        private int currentHour;
        private int currentMinutes;
        private string currentTime;
        private Color currentTimeStatusColor;
        /// <summary>
        /// 1-based index of the edited time, from 1 to 6. Any other value makes GetDateTimeValue
        /// and SetDateTimeValue throw.
        /// </summary>
        private int itemSelected;

        /// <summary>
        /// Neighbours of the edited time. For index 1 TimePrev is never loaded, and for index 6
        /// TimeNext is never loaded, so each keeps default(DateTime).
        /// </summary>
        private DateTime timePrev;
        private DateTime timeNext;
        private DateTime timeCurrent;
        private bool isButtonEnabled;

        public DimmingTimeViewModel(IAstroDimFeature astroDimFeature)
        {
            _astroDimFeature = astroDimFeature;

            ConfirmTimeCommand = new MvxCommand(OnConfirmTimeCommand);
            CloseTimeCommand = new MvxCommand(OnCancelTimeCommand);
        }

        private void OnCancelTimeCommand()
        {
            PopupNavigation.Instance.PopAsync(true);
        }

        private void OnConfirmTimeCommand()
        {
            // dateUpdated holds the value from the latest hour or minute change, with the date
            // that ValidateTime chose.
            SetDateTimeValue(itemSelected, dateUpdated);
            PopupNavigation.Instance.PopAsync(true);
        }

        public override void Start()
        {
            base.Start();

            // A missing parameter falls back to index 1 and the current time, but GetDateTimeValue
            // below still throws when there are no TimeValues.
            itemSelected = (ClassParameter as SetDimmingTimeParameter)?.TimeItemSelected ?? 1;
            defaultValue = (ClassParameter as SetDimmingTimeParameter)?.DefaultValue ?? DateTime.Now;
            dayChangedTime = _astroDimFeature.AstroDimMode == AstroDimMode.Astro
                ? new TimeSpan(12, 0, 0)
                : new TimeSpan(0, 0, 0);


            // The neighbours must be loaded before CurrentHour and CurrentMinutes are set, because
            // each of those setters runs validation against TimePrev and TimeNext.
            TimeCurrent = GetDateTimeValue(itemSelected);
            if (itemSelected != 1)
            {
                TimePrev = GetDateTimeValue(itemSelected - 1);
            }
            if (itemSelected != 6)
            {
                TimeNext = GetDateTimeValue(itemSelected + 1);
            }
            // Setting the hour validates once with the old minute value. Setting the minutes then
            // validates again with both, and that second result is the button state that remains.
            CurrentHour = TimeCurrent.Hour;
            CurrentMinutes = TimeCurrent.Minute;
            // Replaces the status color that validation just chose, while IsButtonEnabled keeps
            // that validation's result.
            CurrentTimeStatusColor = Styles.ActivityIndicatorColor;
            CurrentTime = TimeCurrent.ToString("HH:mm");
            // The previous-time element is hidden for index 1, and also for index 2 in astro mode.
            // LastTimeVisible does the same for index 6, and for index 5 in astro mode. Both are
            // set only here and raise no change notification.
            FirstTimeVisible = !(_astroDimFeature.AstroDimMode == AstroDimMode.Astro && itemSelected == 2) && !(itemSelected == 1);
            LastTimeVisible = !(_astroDimFeature.AstroDimMode == AstroDimMode.Astro && itemSelected == 5) && !(itemSelected == 6);
        }

        /// <summary>
        /// Maps index 1 to 6 onto Element1 to Element6 of the parameter's TimeValues. Throws when
        /// the parameter or its values are missing, or when the index is out of range.
        /// </summary>
        private DateTime GetDateTimeValue(int itemSelected)
        {
            var values = (ClassParameter as SetDimmingTimeParameter)?.TimeValues;
            if (values == null)
                throw new Exception("No SetDimmingTimeParameter error");
            switch (itemSelected)
            {
                case 1:
                    return values.Element1;
                case 2:
                    return values.Element2;
                case 3:
                    return values.Element3;
                case 4:
                    return values.Element4;
                case 5:
                    return values.Element5;
                case 6:
                    return values.Element6;
                default:
                    throw new Exception("Item Selected Error");
            }
        }

        /// <summary>
        /// Assigns value to the element chosen by the index and returns it, with the same throwing
        /// rules as GetDateTimeValue.
        /// </summary>
        private DateTime SetDateTimeValue(int itemSelected, DateTime value)
        {
            var values = (ClassParameter as SetDimmingTimeParameter)?.TimeValues;
            if (values == null)
                throw new Exception("No SetDimmingTimeParameter error");
            switch (itemSelected)
            {
                case 1:
                    return values.Element1 = value;
                case 2:
                    return values.Element2 = value;
                case 3:
                    return values.Element3 = value;
                case 4:
                    return values.Element4 = value;
                case 5:
                    return values.Element5 = value;
                case 6:
                    return values.Element6 = value;
                default:
                    throw new Exception("Item Selected Error");
            }
        }

        /// <summary>
        /// True only when curr is strictly after prev and strictly before next; being equal to
        /// either bound fails.
        /// </summary>
        private bool CheckDateRange(DateTime prev, DateTime curr, DateTime next)
        {
            if (curr.CompareTo(prev) > 0 && curr.CompareTo(next) < 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Builds the candidate from defaultValue's date and the picked hour and minute, moving it
        /// one day forward when the time is earlier than dayChangedTime, then checks it with the
        /// current mode's rule. Example in astro mode: 03:30 is below 12:00 and gets the next day's
        /// date, while 18:00 keeps defaultValue's date.
        /// </summary>
        private bool ValidateTime()
        {
            var selectedTimeSpan = new TimeSpan(CurrentHour, CurrentMinutes, 0);
            var current = defaultValue;

            dateUpdated = new DateTime(TimeCurrent.Year, TimeCurrent.Month, TimeCurrent.Day, currentHour, currentMinutes, 0);
            if (selectedTimeSpan < dayChangedTime)
            {
                // The date is formatted with the current culture's short date pattern and parsed
                // back by Convert.ToDateTime in that same culture, so both steps rely on one
                // pattern.
                var nextDay = $"{current.AddDays(1).ToString("d")} {getTimeString()}:00";
                dateUpdated = Convert.ToDateTime(nextDay);
            }
            else
            {
                var nowTime = $"{current.ToString("d")} {getTimeString()}:00";
                dateUpdated = Convert.ToDateTime(nowTime);
            }

            if (_astroDimFeature.AstroDimMode == AstroDimMode.TimeBased)
            {
                return ValidateTimeBasedTime(dateUpdated);
            }
            else
            {
                return ValidateAstroBasedTime(dateUpdated);
            }
        }

        /// <summary>
        /// Indices 1 and 6 accept any time. Index 2 is checked only against the next time, index 5
        /// only against the previous time, and indices 3 and 4 against both.
        /// </summary>
        private bool ValidateAstroBasedTime(DateTime newTime)
        {
            if (itemSelected == 1)
                return true;
            else if (itemSelected == 2)
                return ValidateTimeInIncreasingOrder(newTime, TimeNext);
            else if (itemSelected == 5)
                return ValidateTimeInIncreasingOrder(TimePrev, newTime);
            else if (itemSelected == 6)
                return true;
            else
                return ValidateTimeInIncreasingOrder(newTime, TimePrev, TimeNext);
        }

        /// <summary>
        /// Time-based mode requires the new time to lie strictly between its two neighbours.
        /// </summary>
        private bool ValidateTimeBasedTime(DateTime newTime)
        {
            return CheckDateRange(TimePrev, newTime, itemSelected == 6 ? DateTime.MaxValue : TimeNext);
        }

        /// <summary>
        /// Compares by AM/PM half, taken from the invariant "tt" format. Within one half the full
        /// date-times must increase. PM followed by AM is accepted as crossing midnight, AM
        /// followed by PM is rejected, and equal values fail. Example: 22:00 before 01:00 passes,
        /// while 09:00 before 14:00 fails.
        /// </summary>
        private bool ValidateTimeInIncreasingOrder(DateTime value, DateTime nextStamp)
        {
            if (nextStamp != value)
            {
                string oldTime = value.ToString("tt", CultureInfo.InvariantCulture);
                string nextTime = nextStamp.ToString("tt", CultureInfo.InvariantCulture);
                if (oldTime.Contains("PM") && nextTime.Contains("PM"))
                {
                    return value < nextStamp;
                }
                else if (oldTime.Contains("AM") && nextTime.Contains("AM"))
                {
                    return value < nextStamp;
                }
                else if (oldTime.Contains("PM") && nextTime.Contains("AM"))
                {
                    return true;
                }
                else if (oldTime.Contains("AM") && nextTime.Contains("PM"))
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Three-point form of the same half-based rule, and all three values must differ. When all
        /// share one half, value must lie strictly between the other two. The mixes PM-AM-AM and
        /// AM-AM-PM check only value &lt; next, and PM-PM-AM checks only prev &lt; value. Any other
        /// mix returns false. Example: prev 20:00, value 23:00, next 02:00 is PM-PM-AM and passes.
        /// </summary>
        public bool ValidateTimeInIncreasingOrder(DateTime value, DateTime prevStamp, DateTime nextStamp)
        {
            if (nextStamp != value && value != prevStamp && prevStamp != nextStamp)
            {
                string oldTime = value.ToString("tt", CultureInfo.InvariantCulture);
                string prevTime = prevStamp.ToString("tt", CultureInfo.InvariantCulture);
                string nextTime = nextStamp.ToString("tt", CultureInfo.InvariantCulture);

                if (oldTime.Contains("PM") && prevTime.Contains("PM") && nextTime.Contains("PM"))
                {
                    return prevStamp < value && value < nextStamp;
                }
                else if (prevTime.Contains("AM") && oldTime.Contains("AM") && nextTime.Contains("AM"))
                {
                    return prevStamp < value && value < nextStamp;
                }
                else if (prevTime.Contains("PM") && oldTime.Contains("AM") && nextTime.Contains("AM"))
                {
                    return value < nextStamp;
                }
                else if (prevTime.Contains("PM") && oldTime.Contains("PM") && nextTime.Contains("AM"))
                {
                    return prevStamp < value;
                }
                else if (prevTime.Contains("AM") && oldTime.Contains("AM") && nextTime.Contains("PM"))
                {
                    return value < nextStamp;
                }
                else if (prevTime.Contains("PM") && oldTime.Contains("AM") && nextTime.Contains("PM"))
                {
                    return false;
                }
                else if (prevTime.Contains("AM") && oldTime.Contains("PM") && nextTime.Contains("AM"))
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on every hour or minute change. The validation result sets the color and the button
        /// state, and then the displayed text is refreshed.
        /// </summary>
        private void updateCurrentValue()
        {
            if (ValidateTime())
            {
                RightTimeInserted();
            }
            else
            {
                WrongTimeInserted();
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
        /// Pads both parts to two digits; for example, hour 7 and minute 5 give "07:05".
        /// </summary>
        private string getTimeString()
        {
            string hour = currentHour.ToString() + String.Empty;
            string minutes = currentMinutes.ToString() + String.Empty;
            if (hour.Length == 1)
            {
                hour = "0" + hour;
            }
            if (minutes.Length == 1)
            {
                minutes = "0" + minutes;
            }
            return hour + ":" + minutes;
        }

        public int CurrentHour
        {
            get { return currentHour; }
            // The field is stored before validation because updateCurrentValue reads currentHour
            // and currentMinutes directly.
            set
            {
                currentHour = value;
                updateCurrentValue();
                RaisePropertyChanged("CurrentHour");
            }
        }

        public int CurrentMinutes
        {
            get { return currentMinutes; }
            set
            {
                currentMinutes = value;
                updateCurrentValue();
                RaisePropertyChanged("CurrentMinutes");
            }
        }

        public string CurrentTime
        {
            get { return currentTime; }
            set
            {
                currentTime = value;
                RaisePropertyChanged("CurrentTime");
            }
        }

        public DateTime TimePrev
        {
            get { return timePrev; }
            set
            {
                timePrev = value;
                RaisePropertyChanged("TimePrev");
            }
        }

        public DateTime TimeNext
        {
            get { return timeNext; }
            set
            {
                timeNext = value;
                RaisePropertyChanged("TimeNext");
            }
        }

        public DateTime TimeCurrent
        {
            get { return timeCurrent; }
            set
            {
                timeCurrent = value;
                RaisePropertyChanged("TimeCurrent");
            }
        }

        public Color CurrentTimeStatusColor
        {
            get
            {
                return currentTimeStatusColor;
            }
            set
            {
                currentTimeStatusColor = value;
                RaisePropertyChanged(nameof(CurrentTimeStatusColor));
            }
        }

        public ICommand ConfirmTimeCommand { get; set; }
        public ICommand CloseTimeCommand { get; set; }

        public bool IsButtonEnabled
        {
            get { return isButtonEnabled; }
            set
            {
                isButtonEnabled = value;
                RaisePropertyChanged(nameof(IsButtonEnabled));
            }
        }

        public bool FirstTimeVisible { get; private set; }
        public bool LastTimeVisible { get; private set; }
    }
}
