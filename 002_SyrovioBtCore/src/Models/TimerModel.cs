/*
 * A schedule entry with start and stop times, actions, weekday masks and lifetime days.
 * LoadDefaultConfiguration fills in a disabled entry, and CopyConfiguration copies every property
 * from another timer. IsConfigurationValid checks the numeric ranges and weekday masks.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Models
{
    public class TimerModel
    {
        public byte Id { get; set; }

        public bool Enabled { get; set; }

        public byte TargetBitMask { get; set; }

        public ushort StartTimeInMinutes { get; set; }

        public ushort StopTimeInMinutes { get; set; }

        public TimerConfigurator.ActionType StartActionType { get; set; }

        public byte StartActionValue { get; set; }

        public WeekDaysFlags StartActionWeekly { get; set; }

        public TimerConfigurator.ActionType StopActionType { get; set; }

        public byte StopActionValue { get; set; }

        public WeekDaysFlags StopActionWeekly { get; set; }

        public ushort LifetimeStartInDays { get; set; }

        public ushort LifetimeStopInDays { get; set; }

        /// <summary>
        /// Check the Timer configuration is correct 
        /// </summary>
        public bool IsConfigurationValid
        {
            get
            {
                // Requires at least one target bit, both times within 0 to 1440 (the minutes in a
                // day), both lifetime values within 1 to 365, and a weekday set for both actions.
                // Whether the bounds themselves pass depends on IsBetween. Enabled, the action
                // types and the action values are not checked.
                return ((TargetBitMask > 0) &&
                         Utils.Utils.IsBetween<ushort>(StartTimeInMinutes, 0, 1440) &&
                         Utils.Utils.IsBetween<ushort>(StopTimeInMinutes, 0, 1440) &&
                         Utils.Utils.IsBetween<ushort>(LifetimeStartInDays, 1, 365) &&
                         Utils.Utils.IsBetween<ushort>(LifetimeStopInDays, 1, 365) &&
                         (StartActionWeekly != WeekDaysFlags.None) &&
                         (StopActionWeekly != WeekDaysFlags.None)
                       );
            }
        }

        public TimerModel()
        {
        }

        /// <summary>
        /// Sets Id to idTimer and every other property to a fixed default, leaving the timer
        /// disabled.
        /// </summary>
        public void LoadDefaultConfiguration(byte idTimer)
        {
            Id = idTimer;
            Enabled = false;
            // 0x0F sets the low four target bits.
            TargetBitMask = 0x0F;
            // Times are minutes after midnight: 8 * 60 = 480 is 08:00, and 17 * 60 = 1020 is
            // 17:00.
            StartTimeInMinutes = 8 * 60;
            StopTimeInMinutes = 17 * 60;
            StartActionType = TimerConfigurator.ActionType.Switch;
            StartActionValue = 0x01;
            StartActionWeekly = WeekDaysFlags.AllDays;
            StopActionType = TimerConfigurator.ActionType.Switch;
            StopActionValue = 0x00;
            StopActionWeekly = WeekDaysFlags.AllDays;
            LifetimeStartInDays = 1;
            LifetimeStopInDays = 365;
        }

        public void CopyConfiguration(TimerModel timSource)
        {
            // Copies all thirteen properties, Id included, so afterwards every property matches
            // the source; timSource must not be null.
            Id = timSource.Id;
            Enabled = timSource.Enabled;
            TargetBitMask = timSource.TargetBitMask;
            StartTimeInMinutes = timSource.StartTimeInMinutes;
            StopTimeInMinutes = timSource.StopTimeInMinutes;
            StartActionType = timSource.StartActionType;
            StartActionValue = timSource.StartActionValue;
            StartActionWeekly = timSource.StartActionWeekly;
            StopActionType = timSource.StopActionType;
            StopActionValue = timSource.StopActionValue;
            StopActionWeekly = timSource.StopActionWeekly;
            LifetimeStartInDays = timSource.LifetimeStartInDays;
            LifetimeStopInDays = timSource.LifetimeStopInDays;
        }
    }
}
