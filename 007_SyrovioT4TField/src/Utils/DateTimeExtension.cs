/*
 * Turns a DateTime into numbers: its time of day as hours with a decimal fraction, the same value
 * shifted to count from noon, and its day of year as a scaled value. All three methods only read
 * the date they are given.
 */
using System;
using System.Globalization;

namespace Syrovio.T4TField.Utils
{
    public static class DateTimeExtension
    {

        public static double ADTimeToDouble(this DateTime dateValue)
        {
            double timeInDouble = 0;

            var timevalue = dateValue.TimeOfDay;
            double timeinHourdob = Convert.ToDouble(timevalue.Hours, CultureInfo.InvariantCulture);
            int timeinMindob = Convert.ToInt32(timevalue.Minutes, CultureInfo.InvariantCulture);
            // The minutes are padded to two digits and read as a fraction, then scaled by 1.67 and
            // rounded to two places; for 14:30, "0.30" gives 0.501, rounded to 0.5, so the total
            // is 14.5.
            double timeinMindob1 = Math.Round(((double.Parse("0." + timeinMindob.ToString("00"), CultureInfo.InvariantCulture)) * 1.67), 2);
            timeInDouble = timeinHourdob + timeinMindob1;

            // Shifts the count to start at noon: PM hours lose 12 (14:30 becomes 2.5) and AM hours
            // gain 12 (midnight becomes 12), so results run from 0 at noon up to 23.99 at 11:59.
            if (dateValue.ToString("tt", CultureInfo.InvariantCulture).Contains("PM"))
            {
                timeInDouble = timeInDouble - 12;
            }
            else
            {
                timeInDouble = timeInDouble + 12;
            }
            return timeInDouble;
        }


        public static double DayToDouble(this DateTime dateValue)
        {
            double dayInDouble = 0;
            var dayinYear = dateValue.DayOfYear;
            // Day 1 gives 0.0329 and day 366 gives about 12.04.
            dayInDouble = dayinYear * 0.0329D;
            return dayInDouble;
        }

        public static double TimeToDouble(this DateTime dateValue)
        {
            double timeInDouble = 0;

            var timevalue = dateValue.TimeOfDay;
            double timeinHourdob = Convert.ToDouble(timevalue.Hours, CultureInfo.InvariantCulture);
            int timeinMindob = Convert.ToInt32(timevalue.Minutes, CultureInfo.InvariantCulture);
            double timeinMindob1 = Math.Round(((double.Parse("0." + timeinMindob.ToString("00"), CultureInfo.InvariantCulture)) * 1.67), 2);
            timeInDouble = timeinHourdob + timeinMindob1;
            return timeInDouble;
        }
        
    }
}
