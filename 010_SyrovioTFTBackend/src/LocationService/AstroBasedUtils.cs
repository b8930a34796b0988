using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.TFTBackend.LocationService
{
    public class AstroBasedUtils
    {
        #region Public Static Fields

        public const string StrTimePM = "PM";
        public const string StrTimeAM = "AM";

        #endregion

        #region Private Static Fields

        /// <summary>
        /// It is used to store all the dates of the year .
        /// </summary>
        private static List<DateTime> dateListOfYear;

        #endregion

        #region Public Static Methods

        public static SunDawn CalcSunrise(DateTime today, Double timeOffset, GeographicalPosition position)
        {
            return new SunDawn
                         {
                             Rise =
                                 SunRise(today.Year, today.Month, today.Day, position.Latitude, position.Longitude,
                                         timeOffset),
                             Set =
                                 SunSet(today.Year, today.Month, today.Day, position.Latitude, position.Longitude,
                                        timeOffset)
                         };
        }

        private static int DayOfYear(Int32 year, Int32 month, Int32 day)
        {
            return new DateTime(year, month, day).DayOfYear;
        }

        private static Double Grad(Double rad)
        {
            return rad * 180 / 3.1415926536;
        }

        private static Double Rad(Double grad)
        {
            return grad * 3.1415926536 / 180;
        }

        // Calculating the sun's position relatively the horizon in unit - degrees
        private static Double SunPosition(Int32 year, Int32 month, Int32 day, Int32 hour, Int32 min, Int32 sec, Double lat, Double lon, Double timezone)
        {
            // Count the number of days of the year
            Double daysPerYear = new DateTime(year, 12, 31).DayOfYear;

            // Count current day of the specified year
            var d = DayOfYear(year, month, day);

            // Count current decimal time
            Double time = hour + min / 60.0 + sec / 3600.0 - timezone + 1; //1 for daylight savings time

            // Do the correction to the longitude according to time
            time -=(4*(15 - lon)/60);
            // Count current day angle
            d = (Int32) ((d * 360 / daysPerYear + time / 24));

            // Count sun delination
            var delt = 0.3948 - 23.2559 * Math.Cos(Rad(d + 9.1)) - 0.3915 * Math.Cos(Rad(2 * d + 5.4)) -
                            0.1764 * Math.Cos(Rad(3 * d + 26));

            var correction = 0.0066 + 7.3525 * Math.Cos(Rad(d + 85.9)) + 9.9359 * Math.Cos(Rad(2 * d + 108.9)) +
                             0.3387 * Math.Cos(Rad(3 * d + 105.2));

            var realSunTime = time + correction / 60;

            var sunAngle = (12 - realSunTime) * 15;
            var h = Math.Cos(Rad(sunAngle)) * Math.Cos(Rad(lat)) * Math.Cos(Rad(delt)) + Math.Sin(Rad(lat)) * Math.Sin(Rad(delt));

            h = (h > 1) ? 1 : (h < -1 ? -1 : h);

            var y = Grad(Math.Asin(h));
            // Calculate the Azimuth
            var a = (Math.Sin(Rad(y)) * Math.Sin(Rad(lat)) - Math.Sin(Rad(delt))) /
                    (Math.Cos(Rad(y)) * Math.Cos(Rad(lat)));
            a = (a > 1) ? 1 : (a < -1 ? -1 : a);
            var azimuth = Grad(Math.Acos(a));
            if (realSunTime > 12 || realSunTime < 0)
            {
                azimuth = 180 + azimuth;
            }
            else
            {
                azimuth = 180 - azimuth;
            }
            return Math.Round(y * 1000) / 1000;
        }


        private static Double SunRise(Int32 year, Int32 month, Int32 day, Double lat, Double lon, Double timezone)
        {
            var sr_max = 900.0;

            Double lower = 0 - sr_max;
            const double upper = 3600*24;

            bool searching;
            do
            {
                lower += sr_max;
                searching = SunPosition(year, month, day, Convert.ToInt32(Math.Truncate(lower/3600)),
                                 Convert.ToInt32(Math.Truncate((lower%3600)/60)),
                                 Convert.ToInt32(Math.Truncate(lower))%60, lat, lon, timezone) > 0 && lower < upper;
            } while (searching);

            var high = lower - sr_max;
            do
            {
                high += sr_max;
                searching = (SunPosition(year, month, day, Convert.ToInt32(Math.Truncate(high/3600)),
                                 Convert.ToInt32(Math.Truncate((high%3600)/60)),
                                 Convert.ToInt32(Math.Truncate(high))%60, lat, lon, timezone) < 0 || high < lower) && high < upper;
            } while (searching);

            if (lower <= upper && high <= upper)
            {
                // Now shorten the interval until the sr_max difference is reached
                sr_max = high - lower;

                lower += sr_max/2;
                while (sr_max > 1)
                {
                    sr_max /= 2;
                    var sunPosition = SunPosition(year, month, day,
                                                  Convert.ToInt32(Math.Truncate(lower/3600)),
                                                  Convert.ToInt32(Math.Truncate((lower%3600)/60)),
                                                  Convert.ToInt32(Math.Truncate(lower))%60, lat, lon, timezone);
                    lower = sunPosition > 0 ? lower - sr_max : lower + sr_max;
                }
                return lower/3600;
            }
            return Double.NaN;
        }


        private static Double SunSet(Int32 year, Int32 month, Int32 day, Double lat, Double lon, Double timezone)
        {
            var sr_max = 900.0;

            const double lower = 0;
            var high = 3600 * 24 + sr_max;

            bool searching;
            do
            {
                high -= sr_max;
                searching = SunPosition(year, month, day, Convert.ToInt32(Math.Truncate(high / 3600)),
                               Convert.ToInt32(Math.Truncate((high % 3600) / 60)),
                               Convert.ToInt32(Math.Truncate(high)) % 60, lat, lon, timezone) > 0 && high > lower;
            } while (searching);

            var lower2 = high + sr_max;

            do
            {
                lower2 -= sr_max;
                searching = (SunPosition(year, month, day, Convert.ToInt32(Math.Truncate(lower2 / 3600)),
                               Convert.ToInt32(Math.Truncate((lower2 % 3600) / 60)),
                               Convert.ToInt32(Math.Truncate(lower2)) % 60, lat, lon, timezone) < 0 || lower2 > high) && lower2 > lower;
            } while (searching);

            if (lower2 >= lower && high >= lower)
            {
                // Now shorten the interval until the sr_max difference is reached
                sr_max = high - lower2;
                lower2 += sr_max / 2;
                while (sr_max > 1)
                {
                    sr_max /= 2;
                    var sunPosition = SunPosition(year, month, day,
                                                  Convert.ToInt32(Math.Truncate(lower2 / 3600)),
                                                  Convert.ToInt32(Math.Truncate((lower2 % 3600) / 60)),
                                                  Convert.ToInt32(Math.Truncate(lower2)) % 60, lat, lon, timezone);
                    lower2 = sunPosition > 0 ? lower2 + sr_max : lower2 - sr_max;
                }
                return lower2 / 3600;
            }
            return Double.NaN;
        }

        /// <summary>
        /// It calculates the sunrise and sunset by using the current location and 
        /// current system date.
        /// </summary>
        /// <param name="scheduleDate"> It is used to hold the curent date of nfc grouo.</param>
        /// <param name="sunlocationCurrentDay"> Sunlocation (Sunrise and sunset) of current day.</param>
        /// <param name="sunlocationNextDay">Sunlocation (Sunrise and sunset) of next day.</param>
        /// <param name="selectedOffset">It is used to hold the offset.</param>
        /// <param name="selectedLatitude">It is used to hold the latitude.</param>
        /// <param name="selectedLongitude">It is used to hold the longitude.</param>
        public static void GetSunLocation(DateTime scheduleDate, out SunDawn sunlocationCurrentDay,
            out SunDawn sunlocationNextDay, Double selectedOffset, Double selectedLatitude,
            Double selectedLongitude)
        {
            var tomorrow = scheduleDate.AddDays(1);
            sunlocationCurrentDay =
                CalcSunrise(
                scheduleDate,
                selectedOffset,
                new GeographicalPosition(selectedLatitude, selectedLongitude)
                );
            sunlocationNextDay =
                CalcSunrise(
                tomorrow,
                selectedOffset,
                new GeographicalPosition(selectedLatitude, selectedLongitude)
                );
        }

        /// <summary>
        /// Converts the double time value to Datetime with given Date
        /// </summary>
        /// <param name="date"> It is used to hold the date with which the time value has to be converted.</param>
        /// <param name="time"> It is used to hold the time to be converted.</param>
        /// <returns>It will return date with converted tome in the type of datetime.</returns>
        public static DateTime DoubleTimeToDate(DateTime date, Double time)
        {
            var val = DateTime.Now;
            var tp = TimeSpan.FromHours(time);
            try
            {
                val = new DateTime(date.Year, date.Month, date.Day, tp.Hours, tp.Minutes, tp.Seconds);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return val;
        }

        /// <summary>
        /// It is used to calculate the sunset , sunrise values of schedule
        /// </summary>
        /// <param name="value">It is used to pass the is night time</param>
        /// <param name="is4Dim">It holds the value of whether it is 4 dim feature support or not.</param>
        /// <param name="sunSet"> It holds the sunset value.</param>
        /// <param name="sunRise"> It holds the Sunrise value.</param>
        /// <param name="dimlength1"> It is used to hold the dim length 1. </param>
        /// <param name="dimlength2"> It is used to hold the dim length 2.</param>
        /// <param name="dimShift1"> It is used to hold the Dim shift 1</param>
        /// <param name="dimShift2"> It is used to hold the Dim shift 2</param>
        /// <param name="virtualMidnight"> It holds the virtual midnight.</param>
        /// <param name="duration23"> It holds the duration from stage 2 to 3.</param>
        /// <param name="duration34"> It holds the duration from stage 3 to 4.</param>
        /// <param name="duration45"> It holds the duration from stage 4 to 5.</param>
        /// <param name="dimStartTimeSpan"> It holds the SOC to stage 2.</param>
        /// <param name="sr2"> It is used to hold the sunrise related value of stage 2.</param>
        /// <param name="sr3"> It is used to hold the sunrise related value of stage 3.</param>
        /// <param name="sr4"> It is used to hold the sunrise related value of stage 4.</param>
        /// <param name="sr5"> It is used to hold the sunrise related value of stage 5.</param>
        public static void CalculateScheduleValues(DateTime value, Boolean is4Dim, DateTime sunSet, DateTime sunRise,
                                                   TimeSpan dimlength1, TimeSpan dimlength2, TimeSpan dimShift1, TimeSpan dimShift2,
                                                   DateTime virtualMidnight, TimeSpan duration23, TimeSpan duration34, TimeSpan duration45, TimeSpan dimStartTimeSpan,
                                                   out DateTime sr2, out DateTime sr3, out DateTime sr4, out DateTime sr5)
        {
            sr2 = new DateTime();
            sr3 = new DateTime();
            sr4 = new DateTime();
            sr5 = new DateTime();

            if (is4Dim)
            {
                var stage2 = virtualMidnight.Subtract(dimStartTimeSpan);
                var stage3 = stage2.Add(duration23);
                var stage4 = stage3.Add(duration34);

                sr2 = AdjustSrValue(sunSet, sunRise, stage2);
                sr3 = AdjustSrValue(sunSet, sunRise, stage2.Add(duration23));
                sr4 = AdjustSrValue(sunSet, sunRise, stage3.Add(duration34));
                sr5 = AdjustSrValue(sunSet, sunRise, stage4.Add(duration45));
            }
            else // for 2 dim
            {
                var halfDurationNP1 = new TimeSpan((dimlength1.Ticks / 2));
                var halfDurationNP2 = new TimeSpan((dimlength2.Ticks / 2));

                sr2 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift1).Subtract(halfDurationNP1));
                sr3 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift2).Subtract(halfDurationNP2));
                sr4 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift2).Add(halfDurationNP2));
                sr5 = AdjustSrValue(sunSet, sunRise, virtualMidnight.Add(dimShift1).Add(halfDurationNP1));
            }
        }

        /// <summary>
        /// It is used to Adjust SR values.
        /// </summary>
        /// <param name="sunSet"> It holds the sunset value.</param>
        /// <param name="sunRise"> It holds the Sunrise value.</param>
        /// <param name="sunRiseValue"> It holds the date value to be adjusted.</param>
        /// <returns> It returns the adjusted date value.</returns>
        public static DateTime AdjustSrValue(DateTime sunSet, DateTime sunRise, DateTime sunRiseValue)
        {
            DateTime validValue;
            validValue = new DateTime();

            var value = new TimeSpan(sunRiseValue.Hour, sunRiseValue.Minute, sunRiseValue.Second);
            var sunsetTimeSpan = new TimeSpan(sunSet.Hour, sunSet.Minute, sunSet.Second);
            var sunriseTimeSpan = new TimeSpan(sunRise.Hour, sunRise.Minute, sunRise.Second);

            if (value < sunsetTimeSpan && sunSet.Day == sunRiseValue.Day)
            {
                validValue = new DateTime(sunRiseValue.Year, sunRiseValue.Month, sunRiseValue.Day, sunSet.Hour, sunSet.Minute, sunSet.Second);
            }
            else if (value > sunriseTimeSpan && sunRise.Day == sunRiseValue.Day)
            {
                validValue = new DateTime(sunRiseValue.Year, sunRiseValue.Month, sunRiseValue.Day, sunRise.Hour, sunRise.Minute, sunRise.Second);
            }
            else if (sunRise < sunRiseValue)
            {
                validValue = sunRise;
            }
            else
            {
                validValue = sunRiseValue;
            }
            return validValue;
        }

        /// <summary>
        /// It is used get date list of year.
        /// </summary>
        /// <param name="year"> It is used to pass the year.</param>
        /// <returns>set of dates</returns>
        public static List<DateTime> GetDateListOfYear(int year)
        {
            if (dateListOfYear != null && dateListOfYear.Count > 0 && dateListOfYear[0].Year == year)
            {
                return dateListOfYear;
            }

            dateListOfYear = new List<DateTime>();

            if (year > 1900)
            {
                for (var month = 1; month <= 12; month++)
                {
                    var count = DateTime.DaysInMonth(year, month);
                    dateListOfYear.AddRange(Enumerable.Range(1, count).Select(day => new DateTime(year, month, day)).ToList());
                }
            }
            return dateListOfYear;
        }

        /// <summary>
        /// It is used to get the Double time value of time span.
        /// </summary>
        /// <param name="durationNP">It is the time for stage</param>
        /// <returns></returns>
        public static double GetTimeInDoubleValue(TimeSpan durationNP)
        {
            // change the time span into double eg: if time span is 3:30 , result will be 3.50.
            var durationInDouble = durationNP.Hours + durationNP.Minutes*100/60*0.01;
            return durationInDouble;
        }

        /// <summary>
        /// It is used to calculate the fade time
        /// </summary>
        /// <param name="input">It is used to pass the input in the format of Astro fade time</param>
        /// <returns>It returns the SI unit to represent the fade time.</returns>
        public static double AstroFadeTimeToDouble(string input)
        {
            decimal astroFadeTimeDecimal, astroFadeTimeDecimal1;
            var returnValue = 0.00;
            if (input != null)
            {
                string[] splitString = input.Split(':');
                if (input.ToUpper() == "OFF")
                {
                    returnValue = 0.0;
                }
                else if (input.ToUpper() == "OO")
                {
                    returnValue = 25.0;
                }
                else
                {
                    decimal.TryParse(splitString[0], out astroFadeTimeDecimal);
                    decimal.TryParse(splitString.Length > 1 ? splitString[1] : null, out astroFadeTimeDecimal1);
                    var num = Convert.ToDouble(astroFadeTimeDecimal*60) + Convert.ToDouble(astroFadeTimeDecimal1);
                    returnValue = 0.00028*num;
                }
            }
            return returnValue;
        }
        #endregion
    }

    public class GeographicalPosition
    {
        #region Declarations

        private Double mlatitude;
        private Double mlongitude;

        #endregion

        #region PublicMethod

        public GeographicalPosition(Double latitude, Double longitude)
        {
            mlatitude = latitude;
            mlongitude = longitude;
        }

        /// <summary>
        /// This property is used hold the value of Latitide
        /// </summary>
        public Double Latitude
        {
            get { return mlatitude; }
            set { mlatitude = value; }
        }

        /// <summary>
        /// This property is used hold the value of Longitude
        /// </summary>
        public Double Longitude
        {
            get { return mlongitude; }
            set { mlongitude = value; }
        }

        #endregion
    }

    public class SunDawn
    {
        #region Declaration

        private Double msunDown;
        private Double msunRise;

        #endregion

        #region PublicProperties

        /// <summary>
        /// This property is used hold the value of Sunrise in NP requested format
        /// </summary>
        public Double Rise
        {
            get { return msunRise; }
            set { msunRise = value; }
        }

        /// <summary>
        /// This property is used hold the value of Sunset in NP requested format.
        /// </summary>
        public Double Set
        {
            get { return msunDown; }
            set { msunDown = value; }
        }

        #endregion
    }
}
