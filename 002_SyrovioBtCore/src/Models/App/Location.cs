using System;

namespace Syrovio.Bt.Core.Models.App
{
    /// <summary>
    /// Holds a position and turns each coordinate into degrees, minutes and seconds.
    /// </summary>
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string StreetAddress { get; set; }
        public string HumanReadableLatitude
        {
            get
            {
                var direction = Latitude < 0 ? "S" : "N";
                return ParseLatitudeOrLongitude(Latitude, direction);
            }
        }
        public string HumanReadableLongitude
        {
            get
            {
                var direction = Longitude < 0 ? "W" : "E";
                return ParseLatitudeOrLongitude(Longitude, direction);
            }
        }

        /// <summary>
        /// Each part is truncated rather than rounded. For example, 48.8566 gives 48 degrees,
        /// 0.8566 × 60 = 51.396 gives 51 minutes, and 0.396 × 60 = 23.76 gives 23 seconds, so the
        /// result is "48º 51' 23'' N". A value of zero gets N or E.
        /// </summary>
        private static string ParseLatitudeOrLongitude(double value, string direction)
        {
            value = Math.Abs(value);

            var deg = Math.Truncate(value);
            value = (value - deg) * 60;
            var mins = Math.Truncate(value);

            var sec = Math.Truncate((value - mins) * 60);

            return $"{deg}º {mins}' {sec}'' {direction}";
        }
    }
}
