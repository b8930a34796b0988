/*
 * A compound view of three NumberPickers for hours, minutes and seconds, inflated from a layout.
 * It keeps the chosen time in its own fields and exposes it as CurrentTime. The hour picker can
 * offer an extra "∞" entry at 24. Choosing it makes CurrentTime return TimeSpan.MaxValue and
 * shrinks the minutes and seconds pickers to a single "∞" entry each. Seconds go one by one while
 * the hour is 0. Otherwise they go in tens, and the seconds picker's index then means seconds
 * divided by ten. When both hour and minute are 0, MinValueInSeconds raises the lowest second that
 * can be picked. Each private Current* setter updates its field, keeps its picker in step and
 * raises TimeChanged.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Object = Java.Lang.Object;

namespace Syrovio.Xamarin.Core.Droid.Controls
{
    public class TimePicker : FrameLayout
    {
        private const int MaxHour = 23;
        private const int MaxMinute = 59;
        /// <summary>
        /// Seconds use the same 0 to 59 range as minutes.
        /// </summary>
        private const int MaxSeconds = MaxMinute;

        private readonly NumberPicker _hourPicker;
        private readonly NumberPicker _minutePicker;
        private readonly NumberPicker _secondPicker;

        /// <summary>
        /// These fields hold the real time. The pickers only display it, and the seconds picker may
        /// show it divided by ten.
        /// </summary>
        private int _currentHour;
        private int _currentMinute;
        private int _currentSeconds;

        #region Ctors

        public TimePicker(Context context) : this(context, null)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _currentSeconds = 0;

            var inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            // The layout is attached to this view, so the FindViewById calls below can find the
            // three pickers.
            inflater.Inflate(Resource.Layout.TimePicker, this, true);

            _hourPicker = (NumberPicker) FindViewById(Resource.Id.hour);
            _hourPicker.ValueChanged +=
                (sender, args) =>
                {
                    CurrentHour = args.NewVal;
                };
            // The hour picker starts with the "∞" entry at index 24, until the WithInfinity setter
            // configures it again.
            ConfigurePicker(_hourPicker, MaxHour, addInfinity: true);

            _minutePicker = (NumberPicker) FindViewById(Resource.Id.minute);
            _minutePicker.ValueChanged +=
                (sender, args) =>
                {
                    CurrentMinute = args.NewVal;
                };
            ConfigurePicker(_minutePicker, MaxMinute);

            _secondPicker = (NumberPicker) FindViewById(Resource.Id.seconds);
            _secondPicker.ValueChanged +=
                (sender, args) =>
                {
                    // This turns the picker index into seconds. With hour 0 the index is the
                    // number of seconds; otherwise an index of 3 means 30 seconds.
                    CurrentSeconds = Is10SecondIncrement ? args.NewVal : args.NewVal*10;
                };
            ConfigurePicker(_secondPicker, MaxSeconds);
        }

        /// <summary>
        /// This raises CurrentSeconds to minValue if it is lower, then moves the seconds picker's
        /// lower bound. The label array is built from minValue up to 59. For example, a minValue of
        /// 5 gives the labels "05" to "59", which match indices 5 to 59.
        /// </summary>
        private void SetMinSecondsToControl(int minValue)
        {
            if (CurrentSeconds < minValue)
            {
                CurrentSeconds = minValue;
            }
            // When the bound goes up, the range shrinks first and the shorter array comes after.
            // When it goes down, the longer array comes first and the range grows after. In both
            // cases the labels cover the range at every step.
            if (minValue > _secondPicker.MinValue)
            {
                _secondPicker.MinValue = minValue;
                _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, minValue).ToArray());
            }
            else
            {
                _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, minValue).ToArray());
                _secondPicker.MinValue = minValue;
            }

            _secondPicker.MaxValue = MaxSeconds;
            _secondPicker.Value = CurrentSeconds;
        }

        #endregion

        #region Public API

        /// <summary>
        /// The hour value 24, one past MaxHour, is the "∞" entry.
        /// </summary>
        public bool IsInfinity
        {
            get { return _currentHour == MaxHour+1; }
        }

        private bool _withInfinity = false;
        public bool WithInfinity
        {
            get { return _withInfinity; }
            set
            {
                _withInfinity = value;
                // The hour picker is rebuilt, with index 24 ("∞") added or removed.
                ConfigurePicker(_hourPicker, MaxHour, WithInfinity);
            }
        }

        public TimeSpan CurrentTime
        {
            // "∞" is reported as TimeSpan.MaxValue. Otherwise the time is built from hours,
            // minutes and seconds, with days at 0.
            get { return IsInfinity ? TimeSpan.MaxValue : new TimeSpan(0, CurrentHour, CurrentMinute, CurrentSeconds); }
            set
            {
                // MaxValue only sets the hour to 24. The CurrentHour setter then shrinks the
                // minutes and seconds pickers.
                if (value == TimeSpan.MaxValue)
                {
                    CurrentHour = MaxHour+1;
                    return;
                }

                // The hour is set first, so the seconds range and step suit the new hour before
                // the seconds are assigned. Only the hour component is used, so a 25-hour span
                // sets an hour of 1.
                CurrentHour = value.Hours;
                CurrentMinute = value.Minutes;
                CurrentSeconds = value.Seconds;
            }
        }

        #endregion

        #region Private Properties

        private int CurrentHour
        {
            get { return _currentHour; }
            set
            {
                // The previous hour is kept so the setter can tell whether the value moved into or
                // out of "∞", or across hour 0.
                var prevHour = _currentHour;
                _currentHour = value;

                if (_hourPicker.Value != value)
                {
                    _hourPicker.Value = value;
                }

                // This is true when the hour just became 24, or when it just left 24.
                var isChangedInfinity = (prevHour != _currentHour && IsInfinity) 
                    || (prevHour == MaxHour+1 && !IsInfinity);

                // On entering "∞", the seconds minimum is reset to 0 first. That makes the seconds
                // picker's 0-to-0 range in SetInfinity valid.
                if (isChangedInfinity && IsInfinity)
                {
                    SetInfinity(_minutePicker);
                    SetMinSecondsToControl(0);
                    SetInfinity(_secondPicker);
                }
                // On leaving "∞", minutes get back their 00 to 59 labels at the kept minute, and
                // seconds are rebuilt for the new hour.
                if (isChangedInfinity && !IsInfinity)
                {
                    UnsetInfinity(_minutePicker, MaxMinute, CurrentMinute);
                    UpdateSecondRanges(_currentHour);
                }

                if (!isChangedInfinity)
                {
                    // Crossing between hour 0 and any other hour switches the seconds step. For
                    // example, going from 0 to 1 switches to the six ten-second labels.
                    if (prevHour == 0 && _currentHour > 0 || prevHour > 0 && _currentHour == 0)
                    {
                        UpdateSecondRanges(_currentHour);
                    }
                }

                // At 00:00 the MinValueInSeconds bound is applied. At any other time the seconds
                // ranges are rebuilt again for the current hour.
                if (!IsInfinity)
                {
                    if (_currentHour == 0 && _currentMinute == 0)
                    {
                        CheckMinValueSeconds();
                    } else
                    {
                        UpdateSecondRanges(_currentHour);
                    }
                }
                OnTimeChanged();
            }
        }

        private int CurrentMinute
        {
            get { return _currentMinute; }
            set
            {
                _currentMinute = value;
                if (_minutePicker.Value != value)
                {
                    _minutePicker.Value = value;
                }

                if (!IsInfinity)
                {
                    if (_currentHour == 0 && _currentMinute == 0)
                    {
                        CheckMinValueSeconds();
                    } else 
                    {
                        UpdateSecondRanges(_currentHour);
                    }
                }

                OnTimeChanged();
            }
        }

        /// <summary>
        /// For example, with MinValueInSeconds at 5 and the time at 00:00, the seconds range
        /// becomes 5 to 59 and a lower second is raised to 5. Any non-zero hour or minute puts the
        /// minimum back to 0.
        /// </summary>
        private void CheckMinValueSeconds()
        {
            if (IsInfinity)
            {
                SetMinSecondsToControl(0);
                return;
            }

            if (_currentHour == 0 && _currentMinute == 0 && MinValueInSeconds > 0)
            {
                SetMinSecondsToControl(MinValueInSeconds);
            }
            if (_currentHour > 0 || _currentMinute > 0)
            {
                SetMinSecondsToControl(0);
            }
        }

        private int CurrentSeconds
        {
            get { return _currentSeconds; }
            set
            {
                _currentSeconds = value;
                // This is the picker index for the seconds: the seconds themselves while the hour
                // is 0, or seconds divided by ten otherwise. For example, 45 seconds gives index
                // 4.
                var displayValue = Is10SecondIncrement ? value : value/10;
                if (_secondPicker.Value != displayValue)
                {
                    _secondPicker.Value = displayValue;
                }
                OnTimeChanged();
            }
        }

        #endregion

        private bool Is10SecondIncrement
        {
            get { return CurrentHour == 0; }
        }

        /// <summary>
        /// This only takes effect while hour and minute are both 0. It is read when the time
        /// changes, so it should be set before CurrentTime.
        /// </summary>
        public int MinValueInSeconds { get; set; }

        public event EventHandler TimeChanged;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Private Helpers

        private void ConfigurePicker(NumberPicker picker, int max, bool addInfinity = false)
        {
            //Define min and max values
            picker.MinValue = 0;
            // With "∞" the range is 0 to max plus one. For hours that is 0 to 24, with labels "00"
            // to "23" plus "∞".
            picker.MaxValue = max + (addInfinity ? 1 : 00);
            // Enumerate current values with a "0#" format for each number:
            picker.SetFormatter(new TwoDigitFormatter());

            var data = CreateRange(max);
            if (addInfinity)
            {
                data.Add("∞");
            }

            picker.SetDisplayedValues(data.ToArray());
            picker.SetDividerColor();
            picker.SetNumberPickerEditTextDisabed();
        }

        /// <summary>
        /// This builds two-digit labels from min to max in steps. For example, (59, 0, 10) gives
        /// "00", "10", "20", "30", "40", "50": six labels for indices 0 to 5.
        /// </summary>
        private static List<string> CreateRange(int max, int min = 0, int step = 1)
        {
            var result = new List<string>();
            for (var i = min; i <= max; i+=step)
            {
                result.Add(string.Format("{0:D2}", i));
            }

            return result;
        }

        /// <summary>
        /// The value and the top bound go to 0 before the single-label array is set, so the 0-to-0
        /// range matches that one label.
        /// </summary>
        private void SetInfinity(NumberPicker picker)
        {
            picker.Value = 0;
            picker.MaxValue = 0;
            picker.SetDisplayedValues(new[] { "∞" });
        }

        /// <summary>
        /// The labels come before the wider top bound, so every index in the range has a label.
        /// </summary>
        private void UnsetInfinity(NumberPicker picker, int max, int value)
        {
            picker.SetDisplayedValues(CreateRange(max, 0).ToArray());
            picker.MaxValue = max;
            picker.Value = value;
        }

        /// <summary>
        /// For hour 0, all 60 one-second labels are restored. The minimum is reset only when the
        /// minute is above 0; at 00:00 it is left for CheckMinValueSeconds. The raw seconds become
        /// the picker value.
        /// </summary>
        private void UpdateSecondRanges(int hour)
        {
            if (hour == 0)
            {
                _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds).ToArray());
                if (_currentMinute > 0)
                {
                    _secondPicker.MinValue = 0;
                }
                _secondPicker.MaxValue = MaxSeconds;
                _secondPicker.Value = CurrentSeconds;
            }
            else
            {
                // Otherwise there are six ten-second steps, indices 0 to 5. As when setting the
                // minimum, the order of the two calls keeps the labels covering the range.
                var maxValue = 5;
                if (_secondPicker.MaxValue >= maxValue)
                {
                    _secondPicker.MaxValue = maxValue;
                    _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds,0,10).ToArray());
                } else {
                    _secondPicker.SetDisplayedValues(CreateRange(MaxSeconds, 0, 10).ToArray());
                    _secondPicker.MaxValue = maxValue;
                }

                _secondPicker.MinValue = 0;
                _secondPicker.Value = CurrentSeconds / 10;
                // The seconds are rounded down to a whole ten through the setter, which also
                // raises TimeChanged. For example, 47 seconds becomes index 4, which is 40
                // seconds.
                CurrentSeconds = (CurrentSeconds / 10) * 10;
            }
        }

        #endregion

        protected virtual void OnTimeChanged()
        {
            TimeChanged?.Invoke(this, EventArgs.Empty);
        }

        public class TwoDigitFormatter : Object, NumberPicker.IFormatter
        {
            public string Format(int value)
            {
                return string.Format("{0:D2}", value);
            }
        }
    }
}
