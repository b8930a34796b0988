using System;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Rtc
{
    /// <summary>
    /// The summer-time rule of the controller clock: start and stop given as month, the latest day of the month on
    /// which the weekday falls (31 = the last such weekday), weekday and hour of the switch.
    /// </summary>
    public class SummerTimeConfiguration : PcsParameter<byte[]>
    {
        public const int PackageSize = 17;

        public SummerTimeConfiguration(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.RtcTime, (byte)RtcTimePropertyIds.SummerTimeConfiguration, PropertyType.Medium, nameof(SummerTimeConfiguration), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        public byte DstStartMonth { get { return Data[0]; } set { Data[0] = value; } }
        public byte DstStartLatestDay { get { return Data[1]; } set { Data[1] = value; } }
        public WeekDays DstStartWeekDay { get { return (WeekDays)Data[2]; } set { Data[2] = (byte)value; } }
        public byte ActivationHour { get { return Data[3]; } set { Data[3] = value; } }
        public byte DstStopMonth { get { return Data[4]; } set { Data[4] = value; } }
        public byte DstStopLatestDay { get { return Data[5]; } set { Data[5] = value; } }
        public WeekDays DstStopWeekDay { get { return (WeekDays)Data[6]; } set { Data[6] = (byte)value; } }
        public byte DeactivationHour { get { return Data[7]; } set { Data[7] = value; } }

        /// <summary>
        /// True when the controller holds the summer-time rule of the phone's time zone.
        /// </summary>
        public bool IsDstRuleSynchronized => GetPhoneRule().SequenceEqual(Data.Take(8));

        /// <summary>
        /// Takes the summer-time rule of the phone's time zone (all zero where the zone has none).
        /// </summary>
        public void SetSummetTimeTableFromMobile()
        {
            Array.Copy(GetPhoneRule(), Data, 8);
        }

        private static byte[] GetPhoneRule()
        {
            var rule = new byte[8];
            var adjustment = TimeZoneInfo.Local.GetAdjustmentRules()
                .FirstOrDefault(r => r.DateStart <= DateTime.Today && r.DateEnd >= DateTime.Today && r.DaylightDelta != TimeSpan.Zero);
            if (adjustment == null)
            {
                return rule;
            }

            WriteTransition(rule, 0, adjustment.DaylightTransitionStart);
            WriteTransition(rule, 4, adjustment.DaylightTransitionEnd);
            return rule;
        }

        private static void WriteTransition(byte[] rule, int index, TimeZoneInfo.TransitionTime transition)
        {
            rule[index] = (byte)transition.Month;
            rule[index + 1] = transition.IsFixedDateRule
                ? (byte)transition.Day
                : (byte)(transition.Week >= 5 ? DateTime.DaysInMonth(2001, transition.Month) : transition.Week * 7);
            rule[index + 2] = (byte)(transition.DayOfWeek == DayOfWeek.Sunday ? WeekDays.Sunday : (WeekDays)(int)transition.DayOfWeek);
            rule[index + 3] = (byte)transition.TimeOfDay.Hour;
        }
    }
}
