/*
 * Holds a coordinate pair with a street address and formats each coordinate as degrees, minutes
 * and seconds with a compass letter chosen from its sign.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System;

    public class Location
    {
        // Degrees.Minutes.Seconds (e.g. 19º 43' 6'')
        private static string ParseLatitudeOrLongitude(double value, string direction)
        {
            // The sign is dropped here and carried by the direction letter; each part is
            // truncated, not rounded. Example: -19.7185 with S gives 19, then 0.7185*60 = 43.11
            // gives 43, then 0.11*60 = 6.6 gives 6.
            value = Math.Abs(value);
            double degrees = Math.Truncate(value);
            value = (value - degrees) * 60;
            double minutes = Math.Truncate(value);
            double seconds = Math.Truncate((value - minutes) * 60);
            return $@"{degrees}º {minutes}' {seconds}'' {direction}";
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string StreetAddress { get; set; }

        public string HumanReadableLatitude
        {
            get
            {
                // Zero counts as north; only strictly negative latitudes are south.
                string direction = this.Latitude < 0 ? "S" : "N";
                return ParseLatitudeOrLongitude(this.Latitude, direction);
            }
        }

        public string HumanReadableLongitude
        {
            get
            {
                // Zero counts as east; only strictly negative longitudes are west.
                string direction = this.Longitude < 0 ? "W" : "E";
                return ParseLatitudeOrLongitude(this.Longitude, direction);
            }
        }
    }
}
