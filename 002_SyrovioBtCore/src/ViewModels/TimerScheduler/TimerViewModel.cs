using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.TimerScheduler
{
    public class TimerViewModel : ConnectionBaseViewModel
    {
        #region Properties

        public TimerModel timerData { get; set; }

        public string Name => $"{AppResources.Timer_MnuMain} {timerData.Id + 1}";

        public byte Id => timerData.Id;

        public bool Enabled
        {
            get
            {
                return timerData.Enabled;
            }
            set
            {
                if (value != timerData.Enabled)
                {
                    timerData.Enabled = value;
                    SaveData();
                }
            }
        }

        /// <summary>
        /// From the data range: [0...1440]
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                // always overflow safe, because the max value is capped at 1440
                return new TimeSpan(0, 0, timerData.StartTimeInMinutes, 0);
            }
            set
            {
                Set_StartTime(value);
                RaisePropertyChanged(() => StartTime);
            }
        }

        /// <summary>
        /// From the data range: [0...1440]
        /// </summary>
        public TimeSpan StopTime
        {
            get
            {
                // always overflow safe, because the max value is capped at 1440
                return new TimeSpan(0, 0, timerData.StopTimeInMinutes, 0);
            }
            set
            {
                Set_StopTime(value);
                RaisePropertyChanged(() => StopTime);
            }
        }

        #region a binding to weekday flags, and text
       
        /// <summary>
        /// The text must correspond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd0Str => AppResources.RtcWdMonday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx0)
        ///     StartActionWeekly   ^= WeekDaysFlags.Monday iif the value changes
        /// </summary>
        public bool Wd0Value
        {
            get
            {   
                return (timerData.StartActionWeekly & WeekDaysFlags.Monday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst= (timerData.StartActionWeekly & WeekDaysFlags.Monday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Monday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly; 
                    SaveData();
                }
            }
        }

        /// <summary>
        /// The text must correspond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd1Str => AppResources.RtcWdTuesday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx1)
        ///     StartActionWeekly   ^= WeekDaysFlags.Tuesday iif the value changes
        /// </summary>
        public bool Wd1Value
        {
            get
            {
                return (timerData.StartActionWeekly & WeekDaysFlags.Tuesday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst = (timerData.StartActionWeekly & WeekDaysFlags.Tuesday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Tuesday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly;
                    SaveData();
                }
            }
        }

        /// <summary>
        /// The text must corresond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd2Str => AppResources.RtcWdWednesday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx2)
        ///     StartActionWeekly   ^= WeekDaysFlags.Wednesday iif the value changes
        /// </summary>
        public bool Wd2Value
        {
            get
            {
                return (timerData.StartActionWeekly & WeekDaysFlags.Wednesday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst = (timerData.StartActionWeekly & WeekDaysFlags.Wednesday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Wednesday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly;
                    SaveData();
                }
            }
        }

        /// <summary>
        /// The text must correspond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd3Str => AppResources.RtcWdThursday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx3)
        ///     StartActionWeekly   ^= WeekDaysFlags.Thursday iif the value changes
        /// </summary>
        public bool Wd3Value
        {
            get
            {
                return (timerData.StartActionWeekly & WeekDaysFlags.Thursday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst = (timerData.StartActionWeekly & WeekDaysFlags.Thursday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Thursday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly;
                    SaveData();
                }
            }
        }

        /// <summary>
        /// The text must correspond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd4Str => AppResources.RtcWdFriday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx4)
        ///     StartActionWeekly   ^= WeekDaysFlags.Friday iif the value changes
        /// </summary>
        public bool Wd4Value
        {
            get
            {
                return (timerData.StartActionWeekly & WeekDaysFlags.Friday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst = (timerData.StartActionWeekly & WeekDaysFlags.Friday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Friday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly;
                    SaveData();
                }
            }
        }

        /// <summary>
        /// The text must correspond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd5Str => AppResources.RtcWdSaturday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx5)
        ///     StartActionWeekly   ^= WeekDaysFlags.Saturday iif the value changes
        /// </summary>
        public bool Wd5Value
        {
            get
            {
                return (timerData.StartActionWeekly & WeekDaysFlags.Saturday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst = (timerData.StartActionWeekly & WeekDaysFlags.Saturday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Saturday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly;
                    SaveData();
                }
            }
        }

        /// <summary>
        /// The text must correspond to the user-friendly order, whereas the
        /// bits must be mapped to HW values
        /// </summary>
        public string Wd6Str => AppResources.RtcWdSunday.Substring(0, 1);

        /// <summary>
        /// Conversion between ViewModel and Model:
        ///     value        (bool) = timerData.StartActionWeekly & HW_value (idx6)
        ///     StartActionWeekly   ^= WeekDaysFlags.Sunday iif the value changes
        /// </summary>
        public bool Wd6Value
        {
            get
            {
                return (timerData.StartActionWeekly & WeekDaysFlags.Sunday) != (WeekDaysFlags)0;
            }
            set
            {
                bool val_curst = (timerData.StartActionWeekly & WeekDaysFlags.Sunday) != (WeekDaysFlags)0;
                if (value != val_curst)
                {
                    timerData.StartActionWeekly ^= WeekDaysFlags.Sunday;
                    timerData.StopActionWeekly = timerData.StartActionWeekly;
                    SaveData();
                }
            }
        }
        #endregion

        #endregion

        private async void SaveData()
        {
            await ActiveController.TimsManager.Timer_SetAsync(timerData.Id);
        }

        public TimerViewModel()
        {
        }

        private ICommand _wdEnableToggleCommand;
        public ICommand WdEnableToggleCommand
        {
            get
            {
                return _wdEnableToggleCommand ?? (_wdEnableToggleCommand = new Command<string>(Wd => WdEnableToggle(Wd)));
            }
        }

        private async void WdEnableToggle(string weekday)
        {
            switch (weekday)
            {
                case "0":
                    {
                        Wd0Value = !Wd0Value;
                        await RaisePropertyChanged(() => Wd0Value);
                        break;
                    }
                case "1":
                    {
                        Wd1Value = !Wd1Value;
                        await RaisePropertyChanged(() => Wd1Value);
                        break;
                    }
                case "2":
                    {
                        Wd2Value = !Wd2Value;
                        await RaisePropertyChanged(() => Wd2Value);
                        break;
                    }
                case "3":
                    {
                        Wd3Value = !Wd3Value;
                        await RaisePropertyChanged(() => Wd3Value);
                        break;
                    }
                case "4":
                    {
                        Wd4Value = !Wd4Value;
                        await RaisePropertyChanged(() => Wd4Value);
                        break;
                    }
                case "5":
                    {
                        Wd5Value = !Wd5Value;
                        await RaisePropertyChanged(() => Wd5Value);
                        break;
                    }
                case "6":
                    {
                        Wd6Value = !Wd6Value;
                        await RaisePropertyChanged(() => Wd6Value);
                        break;
                    }
            };
        }


        private async void Set_StartTime(TimeSpan value)
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait);
            // sanitize the input value
            if (!value.TotalMinutes.IsBetween(0, 1440))
            {
                await UserDialogs.AlertAsync(AppResources.Timer_ErrOutOfRange);

                // rollback to the old value
                StartTime = new TimeSpan(0, 0, timerData.StartTimeInMinutes, 0);
            }
            else
            {
                // sanitize the input value
                ushort nVal = (ushort)Utils.Utils.Clamp(value.TotalMinutes, 0d, 1440d);
                if (nVal != timerData.StopTimeInMinutes)
                {
                    if (nVal == timerData.StartTimeInMinutes)
                    {
                        // no log was made, we can return with "everyhing ok"
                        /// noting to do here
                    }
                    else
                    {
                        timerData.StartTimeInMinutes = nVal;
                        SaveData();
                    }
                }
                else
                {
                    // count the activated days [number_of_days]
                    int number_of_days = ((uint)(timerData.StartActionWeekly ^ timerData.StopActionWeekly)).BitCounter();
                    if (number_of_days == 0 && nVal != timerData.StartTimeInMinutes)
                    {
                        await UserDialogs.AlertAsync(AppResources.Timer_ErrSameValue);
                        // rollback to the old value
                        StartTime = new TimeSpan(0, 0, timerData.StartTimeInMinutes, 0);
                    }
                    else
                    {
                        if (nVal != timerData.StartTimeInMinutes)
                        {
                            timerData.StartTimeInMinutes = nVal;
                            SaveData();
                        }
                    }
                }
            }
            UserDialogs.HideLoading();
        }

        private async void Set_StopTime(TimeSpan value)
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait);
            // sanitize the input value
            if (!value.TotalMinutes.IsBetween(0, 1440))
            {
                await UserDialogs.AlertAsync(AppResources.Timer_ErrOutOfRange);
                // rollback to the old value
                StopTime = new TimeSpan(0, 0, timerData.StopTimeInMinutes, 0);
            }
            else
            {
                // sanitize the input value
                ushort nVal = (ushort)Utils.Utils.Clamp(value.TotalMinutes, 0d, 1440d);
                if (nVal != timerData.StartTimeInMinutes)
                {
                    if (nVal == timerData.StopTimeInMinutes)
                    {
                        // no log was made, we can return with "everyhing ok"
                        /// noting to do here
                    }
                    else
                    {
                        timerData.StopTimeInMinutes = nVal;
                        SaveData();
                    }
                }
                else
                {
                    // count the activated days [number_of_days]
                    int number_of_days = ((uint)(timerData.StartActionWeekly ^ timerData.StopActionWeekly)).BitCounter();
                    if (number_of_days == 0 && nVal != timerData.StopTimeInMinutes)
                    {
                        await UserDialogs.AlertAsync(AppResources.Timer_ErrSameValue);
                        // rollback to the old value
                        StopTime = new TimeSpan(0, 0, timerData.StopTimeInMinutes, 0);
                    }
                    else
                    {
                        if (nVal != timerData.StopTimeInMinutes)
                        {
                            timerData.StopTimeInMinutes = nVal;
                            SaveData();
                        }
                    }
                }
            }
            UserDialogs.HideLoading();
        }
    }
}
