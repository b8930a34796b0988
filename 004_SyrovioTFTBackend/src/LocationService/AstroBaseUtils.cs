/*
 * Computes sun elevation, sunrise and sunset for a date, position and UTC offset, and turns the
 * results into schedule times. CalcSunrise feeds SunRise and SunSet. Each of these scans the day
 * in 15-minute steps through SunPosition, then bisects to under a second, and returns fractional
 * hours or NaN. DoubleTimeToDate turns such hours into a DateTime. CalculateScheduleValues places
 * four points around a virtual midnight and passes each through AdjustSrValue against sunset and
 * sunrise. GetDateListOfYear keeps one year's dates in a static cache shared by all callers, and
 * the remaining helpers convert durations and fade-time text to doubles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Syrovio.TFTBackend.LocationService
{
    public class AstroBasedUtils
    {

        public const string StrTimePM = "PM";
        public const string StrTimeAM = "AM";
        /// <summary>
        /// Cache for GetDateListOfYear; it holds the dates of the last year built and is handed out
        /// directly, so every caller shares one list.
        /// </summary>
        private static List<DateTime> dateListOfYear;
        /// <summary>
        /// Both values are fractional local hours, such as 6.25 for 06:15, or NaN; rise and set use
        /// the same offset and position.
        /// </summary>
        public static SunDawn CalcSunrise(DateTime today, double timeOffset, GeographicalPosition position)
        {
            return new SunDawn
            {
                Rise = SunRise(today.Year, today.Month, today.Day, position.Latitude, position.Longitude, timeOffset),
                Set = SunSet(today.Year, today.Month, today.Day, position.Latitude, position.Longitude, timeOffset)
            };
        }

        private static int DayOfYear(int year, int month, int day)
        {
            return new DateTime(year, month, day).DayOfYear;
        }

        /// <summary>
        /// Radians to degrees, with pi written out to ten decimals; Rad below is the inverse.
        /// </summary>
        private static double Grad(double rad)
        {
            return rad * 180.0 / 3.1415926536;
        }

        private static double Rad(double grad)
        {
            return grad * 3.1415926536 / 180.0;
        }

        /// <summary>
        /// Returns the sun's elevation above the horizon in degrees, rounded to three decimals; the
        /// search methods only test its sign.
        /// </summary>
        private static double SunPosition(int year, int month, int day, int hour, int min, int sec, double lat, double lon, double timezone)
        {
            // The number of the last day gives the length of the year, 365 or 366.
            var days = new DateTime(year, 12, 31).DayOfYear;
            double n = DayOfYear(year, month, day);
            // Clock time as fractional hours, minus the timezone offset, plus one hour: 14:30:00
            // with timezone 1 gives 14.5.
            double jd = hour + (1.0 / 60.0) * min + (1.0 / 3600.0) * sec - timezone + 1;
            // Shifts by four minutes per degree of longitude away from 15°, expressed in hours; at
            // longitude 0 that is minus one hour.
            jd -= (4.0 * (15.0 - lon) / 60.0);
            // Position in the year as an angle plus the hour share, truncated: day 91 of 365 at jd
            // 12 gives (int)(89.75 + 0.5) = 90.
            n = (int) (n*360/days + jd/24);
            // Fourier series for the sun's declination in degrees at that angle.
            double al = 0.3948 - 23.2559 * Math.Cos(Rad(n + 9.1)) - 0.3915 * Math.Cos(Rad(2 * n + 5.4)) -
                        0.1764 * Math.Cos(Rad(3 * n + 26));
            // Equation of time in minutes, added below to get true solar time zw in hours.
            double z = 0.0066 + 7.3525 * Math.Cos(Rad(n + 85.9)) + 9.9359 * Math.Cos(Rad(2 * n + 108.9)) +
                       0.3387 * Math.Cos(Rad(3 * n + 105.2));
            double zw = jd + z / 60.0;
            // Sine of the elevation from the standard formula, with (12 - zw) * 15 as the hour
            // angle in degrees.
            double m = Math.Cos(Rad((12 - zw) * 15)) * Math.Cos(Rad(lat)) * Math.Cos(Rad(al)) +
                       Math.Sin(Rad(lat)) * Math.Sin(Rad(al));
            // Rounding can push the value slightly past ±1, which would make Math.Asin return NaN.
            m = m > 1.0 ? 1.0 : m < -1.0 ? -1.0 : m;
            double hi = Grad(Math.Asin(m));
            double az = (Math.Sin(Rad(hi))*Math.Sin(Rad(lat)) -Math.Sin(Rad(al))) /(Math.Cos(Rad(hi))*Math.Cos(Rad(lat)));
            az = az > 1.0 ? 1.0 : az < -1.0 ? -1.0 : az;
            double am = Grad(Math.Acos(az));
            if (zw > 12 || zw < 0)
                am = 180 + am;
            else
                am = 180 - am;
            // Rounding to 0.001° turns elevations within 0.0005 of zero into 0 (or -0), which the
            // search loops treat as neither above nor below the horizon.
            return  Math.Round(hi*1000)/1000;
        }

        /// <summary>
        /// Finds the first upward horizon crossing of the day: a coarse scan in 900-second steps
        /// brackets it, then bisection narrows it below one second, and the result is seconds /
        /// 3600.
        /// </summary>
        private static double SunRise(int year, int month, int day, double lat, double lon, double timezone)
        {
            double inter = 900;
            double searchTo = 0;
            double searchFrom = 0 - inter;
            // Upper bound of the scan in seconds; both loops stop there.
            double timeCorrect = 86400; //60*60*24
            int hh, mi, sec;
            do
            {
                // The first loop stops at the first sample whose elevation is at or below zero;
                // usually that is 0 s, but when the sun stays up it runs on to the end of the day.
                searchFrom += inter;
                // Splits seconds into the hour, minute and second that SunPosition takes: 22500 s
                // gives 6, 15, 0.
                hh = Convert.ToInt32(Math.Truncate(searchFrom/3600));
                mi = Convert.ToInt32(Math.Truncate((searchFrom%3600)/60));
                sec = Convert.ToInt32(Math.Truncate(searchFrom))%60;
            } while (SunPosition(year, month, day, hh, mi, sec, lat, lon, timezone) > 0 && searchFrom < timeCorrect);

            // The second loop restarts at searchFrom and steps forward until the elevation is no
            // longer negative, which gives the upper bracket searchTo.
            searchTo = searchFrom - inter;
            do
            {
                searchTo += inter;
                hh = Convert.ToInt32(Math.Truncate(searchTo/3600));
                mi = Convert.ToInt32(Math.Truncate((searchTo%3600)/60));
                sec = Convert.ToInt32(Math.Truncate(searchTo))%60;
            } while ((SunPosition(year, month, day, hh, mi, sec, lat, lon, timezone) < 0 || searchTo < searchFrom) && searchTo < timeCorrect);


            // The loops cap both bounds at 86400; NaN is returned only if either bound exceeds it.
            if (searchFrom <= timeCorrect && searchTo <= timeCorrect)
            {
                // Bisection starts at the middle of the bracket, halves the step each round and
                // moves earlier while the sun is up and later while it is down, until the step is
                // 1 s or less.
                inter = searchTo - searchFrom;
                searchFrom += inter/2;
                while (inter > 1)
                {
                    inter /= 2;
                    hh = Convert.ToInt32(Math.Truncate(searchFrom/3600));
                    mi = Convert.ToInt32(Math.Truncate((searchFrom%3600)/60));
                    sec = Convert.ToInt32(Math.Truncate(searchFrom))%60;
                    if (SunPosition(year, month, day, hh, mi, sec, lat, lon, timezone) > 0)
                        searchFrom -= inter;
                    else
                        searchFrom += inter;
                }

                // Seconds to hours: 23400 s gives 6.5.
                return (searchFrom/3600);
            }
            return double.NaN;
        }

        /// <summary>
        /// Mirror of SunRise that scans back from the end of the day to find the last downward
        /// crossing; the result is again fractional hours or NaN.
        /// </summary>
        private static double SunSet(int year, int month, int day, double lat, double lon, double timezone)
        {
            double inter = 900;
            double searchFrom = 0;
            // Starts one step past 86400 so that the first iteration samples exactly 86400 s,
            // which SunPosition receives as hour 24.
            double searchTo = 24*60*60 + inter;
            int hh, mi, sec;
            do
            {
                searchTo -= inter;
                hh = Convert.ToInt32(Math.Truncate(searchTo/3600));
                mi = Convert.ToInt32(Math.Truncate((searchTo%3600)/60));
                sec = Convert.ToInt32(Math.Truncate(searchTo))%60;
            } while (SunPosition(year, month, day, hh, mi, sec, lat, lon, timezone) > 0 && searchTo > searchFrom);

            // Walks back from searchTo until the elevation is no longer negative, so searchFrom1
            // ends on the last sample with the sun up.
            double searchFrom1 = searchTo + inter;
            do
            {
                searchFrom1 -= inter;
                hh = Convert.ToInt32(Math.Truncate(searchFrom1/3600));
                mi = Convert.ToInt32(Math.Truncate((searchFrom1%3600)/60));
                sec = Convert.ToInt32(Math.Truncate(searchFrom1))%60;
            } while ((SunPosition(year, month, day, hh, mi, sec, lat, lon, timezone) < 0 || searchFrom1 > searchTo) &&
                     searchFrom1 > searchFrom);

            if (searchFrom1 >= searchFrom && searchTo >= searchFrom)
            {
                // Bisection between the sun-up and sun-down samples: the point moves later while
                // the sun is above the horizon and earlier while it is below.
                inter = searchTo - searchFrom1;
                searchFrom1 += inter/2;
                while (inter > 1)
                {
                    inter /= 2;
                    hh = Convert.ToInt32(Math.Truncate(searchFrom1/3600));
                    mi = Convert.ToInt32(Math.Truncate((searchFrom1%3600)/60));
                    sec = Convert.ToInt32(Math.Truncate(searchFrom1))%60;
                    if (SunPosition(year, month, day, hh, mi, sec, lat, lon, timezone) > 0)
                        searchFrom1 += inter;
                    else
                        searchFrom1 -= inter;
                }
                return (searchFrom1/3600);
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Computes the given day and the following one with the same offset and position.
        /// </summary>
        public static void GetSunLocation(DateTime scheduleDate, out SunDawn sunlocationCurrentDay, out SunDawn sunlocationNextDay, double selectedOffset, double selectedLatitude, double selectedLongitude)
        {
            var scheduleDateNextDate = scheduleDate.AddDays(1);
            sunlocationCurrentDay = CalcSunrise(scheduleDate, selectedOffset, new GeographicalPosition(selectedLatitude, selectedLongitude));
            sunlocationNextDay = CalcSunrise(scheduleDateNextDate, selectedOffset, new GeographicalPosition(selectedLatitude, selectedLongitude));
        }

        /// <summary>
        /// Builds a DateTime on the given date from fractional hours, so 6.5 gives 06:30:00. Only
        /// the TimeSpan's hour component is used, so 25.0 lands at 01:00 on the same date.
        /// </summary>
        public static DateTime DoubleTimeToDate(DateTime date, double time)
        {
            // This value, the current time, is returned unchanged when the DateTime constructor
            // throws ArgumentOutOfRangeException.
            var dtIniatlisation = DateTime.Now;
            var durationStart = TimeSpan.FromHours(time);
            try
            {
                dtIniatlisation = new DateTime(date.Year, date.Month, date.Day, durationStart.Hours, durationStart.Minutes, durationStart.Seconds);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return dtIniatlisation;
        }

        /// <summary>
        /// Places four schedule points, sr2 to sr5, and clamps each one through AdjustSrValue; the
        /// outputs start as default(DateTime) and both branches overwrite all four.
        /// </summary>
        public static void CalculateScheduleValues(DateTime value, bool is4Dim, DateTime sunSet, DateTime sunRise,
         TimeSpan dimlength1, TimeSpan dimlength2, TimeSpan dimShift1, TimeSpan dimShift2, DateTime virtualMidnight,
            TimeSpan duration23, TimeSpan duration34, TimeSpan duration45, TimeSpan dimStartTimeSpan, out DateTime sr2, out DateTime sr3, out DateTime sr4, out DateTime sr5)
        {
            sr2 = default(DateTime); sr3 = default(DateTime); sr4 = default(DateTime); sr5 = default(DateTime);
            if (is4Dim)
            {
                // In four-dim mode sr2 is virtual midnight minus the start span, and each later
                // point adds the next duration. For example, midnight 00:00, a 3 h start and
                // durations of 1 h, 2 h and 1 h give 21:00, 22:00, 00:00 and 01:00.
                var VirualMidNightForFourDimStart = virtualMidnight.Subtract(dimStartTimeSpan);
                var V4d2 = VirualMidNightForFourDimStart.Add(duration23);
                var V4d3 = V4d2.Add(duration34);
                sr2 = AdjustSrValue(sunSet, sunRise, VirualMidNightForFourDimStart);
                sr3 = AdjustSrValue(sunSet, sunRise, VirualMidNightForFourDimStart.Add(duration23));
                sr4 = AdjustSrValue(sunSet, sunRise, V4d2.Add(duration34));
                sr5 = AdjustSrValue(sunSet, sunRise, V4d3.Add(duration45));
            }
            else
            {
                // Otherwise the points form two windows centred on virtual midnight plus a shift:
                // sr2/sr5 span dimlength1 around dimShift1, and sr3/sr4 span dimlength2 around
                // dimShift2. A shift of 0 with a length of 6 h gives 21:00 and 03:00.
                var dimLengthT1 = new TimeSpan(dimlength1.Ticks / 2);
                var dimLengthT2 = new TimeSpan(dimlength2.Ticks / 2);
                sr2 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift1).Subtract(dimLengthT1));
                sr3 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift2).Subtract(dimLengthT2));
                sr4 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift2).Add(dimLengthT2));
                sr5 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift1).Add(dimLengthT1));
            }
        }

        /// <summary>
        /// Adjusts the sr value.
        /// </summary>
        /// <param name="sunSet">The sun set.</param>
        /// <param name="sunRise">The sun rise.</param>
        /// <param name="sunRiseValue">The sun rise value.</param>
        /// <returns></returns>
        public static DateTime AdjustSrValue(DateTime sunSet, DateTime sunRise, DateTime sunRiseValue)
        {
            DateTime adjustSrVal;
            adjustSrVal = new DateTime();
            // Only times of day are compared, plus the day of the month, which decides whether the
            // candidate is moved to sunset's or sunrise's time.
            var sunRiseValueSpan = new TimeSpan(sunRiseValue.Hour, sunRiseValue.Minute, sunRiseValue.Second);
            var sunSetTimeSpan = new TimeSpan(sunSet.Hour, sunSet.Minute, sunSet.Second);
            var sunRiseTimeSpan = new TimeSpan(sunRise.Hour, sunRise.Minute, sunRise.Second);
            // Sunset at 18:00 on the 10th and a candidate at 17:30 on the 10th give 18:00 on the
            // 10th; the day test checks the day of the month only, not the month or year.
            if (sunRiseValueSpan < sunSetTimeSpan && sunSet.Day == sunRiseValue.Day)
            {
                adjustSrVal = new DateTime(sunRiseValue.Year, sunRiseValue.Month, sunRiseValue.Day, sunSet.Hour,
                    sunSet.Minute, sunSet.Second);
            }
            else if (sunRiseValueSpan > sunRiseTimeSpan && sunRise.Day == sunRiseValue.Day)
            {
                adjustSrVal = new DateTime(sunRiseValue.Year, sunRiseValue.Month, sunRiseValue.Day, sunRise.Hour,
                    sunRise.Minute, sunRise.Second);
            }
            else
            {
                // The fallback returns a whole DateTime, date included, whereas the two branches
                // above keep the candidate's date.
                if (sunRise < sunRiseValue)
                    adjustSrVal = sunRise;
                else
                    adjustSrVal = sunRiseValue;
            }
            return adjustSrVal;
        }

        /// <summary>
        /// Gets the date list.
        /// </summary>
        /// <param name="year">The year.</param>
        public static List<DateTime> GetDateListOfYear(int year)
        {
            // Returns the cached list when it already holds the requested year; otherwise it
            // builds a new list to replace the old one.
            if (dateListOfYear == null)
            {
                dateListOfYear = new List<DateTime>();
            }
            else
                if (dateListOfYear.Count > 0 && dateListOfYear[0].Year == year)
                {
                    return dateListOfYear;
                }
                else
                {
                    dateListOfYear = new List<DateTime>();
                }
            // Years up to 1900 produce an empty list, which is cached but rebuilt on the next call
            // because the year check needs an entry.
            if (year > 1900)
            {
                // Appends every day month by month, so the list is in date order with 365 or 366
                // entries.
                for (var month = 1; month <= 12; month++)
                {
                    dateListOfYear.AddRange(
                        Enumerable.Range(1, DateTime.DaysInMonth(year, month)).Select(day => new DateTime(year, month, day)).ToList());
                }
            }
            return dateListOfYear;
        }


        /// <summary>
        /// Gets the time in double value.
        /// </summary>
        /// <param name="durationNP">The duration np.</param>
        /// <returns></returns>
        public static double GetTimeInDoubleValue(TimeSpan durationNP)
        {
            // Minutes become hundredths through integer division before scaling: 1 h 30 min gives
            // 1.5, and 1 h 20 min gives 1 + 33 × 0.01 = 1.33. Days and seconds are dropped.
            return durationNP.Hours + (durationNP.Minutes * 100 / 60) * 0.01;
        }

        /// <summary>
        /// Convert fade time like 0 0 to the double value.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static double AstroFadeTimeToDouble(String input)
        {
            /*
             Computation formula is  etime=0.00028*(t1*60+t2).
             */
            decimal t1, t2;
            // Null input yields 0.
            double etime = 0;
            if (input != null)
            {
                var strinput = input.Split(':');
                // "OFF" and "OO" are matched case-insensitively and map to 0 and 25; any other
                // text is read as t1:t2.
                if (input.ToUpper() == "OFF")
                    etime = 0;
                else if (input.ToUpper() == "OO")
                    etime = 25;
                else
                {
                    // A part that fails to parse, or a missing second part, counts as 0: "1:30"
                    // gives 0.00028 × 90 = 0.0252, and "2" gives 0.00028 × 120 = 0.0336.
                    decimal.TryParse(strinput[0], out t1);
                    decimal.TryParse(strinput.Length > 1 ? strinput[1] : null, out t2);
                    var Time = Convert.ToDouble(t1 * 60) + Convert.ToDouble(t2);
                    etime = 0.00028 * Time;
                }
            }
            return etime;
        }
    }

    /// <summary>
    /// Mutable latitude/longitude pair in degrees, which CalcSunrise reads.
    /// </summary>
    public class GeographicalPosition
    {
        #region Constructors

        public GeographicalPosition(double latitude, double longitude)
        {
            mlatitude = latitude;
            mlongitude = longitude;
        }

        #endregion

        #region PropertyMembers

        private double mlatitude;

        public double Latitude
        {
            get { return mlatitude; }
            set { mlatitude = value; }
        }

        private double mlongitude;

        public double Longitude
        {
            get { return mlongitude; }
            set { mlongitude = value; }
        }

        #endregion
    }

    /// <summary>
    /// Result of CalcSunrise: Rise and Set hold fractional hours, or NaN when no crossing was
    /// bracketed.
    /// </summary>
    public class SunDawn
    {
        #region PropertyMembers

        /// <summary>
        /// Backs Set, while msunRise below backs Rise.
        /// </summary>
        private double msunDown;

        public double Rise
        {
            get { return msunRise; }
            set { msunRise = value; }
        }

        private double msunRise;

        public double Set
        {
            get { return msunDown; }
            set { msunDown = value; }
        }

        #endregion
    }
}
