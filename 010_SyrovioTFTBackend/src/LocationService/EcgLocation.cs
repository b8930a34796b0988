/*
 * Holds a fixed table of named places, each stored as raw 16-bit coordinates plus an encoded
 * time-zone offset. It resolves a caller's raw values to a matching table entry or to a new one
 * built on the spot. GetSelectedLocation runs the caller's offset through the same Location.Offset
 * setter that the table entries went through, so offsets are compared in converted hours. Location
 * turns the raw coordinates into signed values by dividing by 8, and formats a converted offset as
 * a UTC string. The table is a public static mutable list shared by every caller, including
 * GeoLocationService.GetLocations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrovio.TFTBackend.LocationService
{
    /// <summary>
    /// Static only, so there is no per-instance state; every lookup goes through the shared
    /// Locations list.
    /// </summary>
    public static class EcgLocation
    {

        /// <summary>
        /// Returns the location data matching the latitude and longitude
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static Location GetSelectedLocation(int latitude, int longitude, int offset)
        {
            // Locations is a public field that callers may replace or set to null. In that case no
            // lookup is possible, and the method returns null instead of a fallback entry.
            if (Locations != null)
            {
                // A throwaway Location is built only to run the raw offset through the Offset
                // setter, so the compared value matches how table entries were stored: raw 8
                // becomes 2.0, and raw 100 becomes (100 - 128) / 4 = -7.0.
                var convertedOffset = new Location { Offset = offset }.Offset;
                // Latitude and longitude are compared as raw ushort values widened to int, so a
                // match needs the unsigned 0 to 65535 form: 0xFFF8 (65528) can match, but -8
                // cannot. FirstOrDefault takes the first entry when several share all three
                // values.
                Location loc1 = Locations.Where(x =>
                        x.Latitude == latitude &&
                        x.Longitude == longitude &&
                        x.Offset == convertedOffset).FirstOrDefault();

                // With no match, a new "Customized" entry is returned but not added to Locations.
                // The casts keep only the low 16 bits, so -8 becomes 0xFFF8. The raw offset is
                // decoded again by the setter, giving the same value as convertedOffset.
                if (loc1 != null)
                    return loc1;
                else
                    return new Location { Name = "Customized", Latitude = (ushort)latitude, Longitude = (ushort)longitude, Offset = offset };
            }
            return null;

        }

        /// <summary>
        /// List of Latitude and Longitude holding the values of time zone
        /// </summary>
        public static List<Location> Locations =
            new List<Location>
            {
                new Location { Name = "Default", Latitude = 0x0000, Longitude = 0x0000, Offset = 0x00 },
                new Location { Name = "Amsterdam", Latitude = 0x01A3, Longitude = 0x0027, Offset = 0x04 },
                new Location { Name = "Ankara", Latitude = 0x013F, Longitude = 0x0107, Offset = 0x08 },
                new Location { Name = "Andorra", Latitude = 0x0154, Longitude = 0x0C, Offset = 0x04 },
                new Location { Name = "Athens", Latitude = 0x0130, Longitude = 0x00BE, Offset = 0x08 },
                new Location { Name = "Atlanta, GA", Latitude = 0x010E, Longitude = 0xFD5C, Offset = 0x6C },
                new Location { Name = "Austin, TX", Latitude = 0x00F2, Longitude = 0xFCF1, Offset = 0x68 },
                new Location { Name = "Baku", Latitude = 0x0143, Longitude = 0x018F, Offset = 0x10 },
                new Location { Name = "Belgrade", Latitude = 0x0167, Longitude = 0x00A4, Offset = 0x04 },
                new Location { Name = "Berlin", Latitude = 0x01A4, Longitude = 0x006B, Offset = 0x04 },
                new Location { Name = "Bern", Latitude = 0x0178, Longitude = 0x003C, Offset = 0x04 },
                new Location { Name = "Bogota", Latitude = 0x0024, Longitude = 0xFDAF, Offset = 0x6C },
                new Location { Name = "Brasilia", Latitude = 0xFF81, Longitude = 0xFE81, Offset = 0x74 },
                new Location { Name = "Bratislava", Latitude = 0x0181, Longitude = 0x0089, Offset = 0x04 },
                new Location { Name = "Brussels", Latitude = 0x0197, Longitude = 0x0023, Offset = 0x04 },
                new Location { Name = "Bucharest", Latitude = 0x0163, Longitude = 0x00D1, Offset = 0x08 },
                new Location { Name = "Budapest", Latitude = 0x017C, Longitude = 0x0098, Offset = 0x04 },
                new Location { Name = "Buenos Aires", Latitude = 0xFEEB, Longitude = 0xFE2C, Offset = 0x74 },
                new Location { Name = "Cape Town", Latitude = 0xFEF1, Longitude = 0x93, Offset = 0x08 },
                new Location { Name = "Cheyenne, WY", Latitude = 0x0149, Longitude = 0xFCB9, Offset = 0x64 },
                new Location { Name = "Chicago, IL", Latitude = 0x00D7, Longitude = 0xFD09, Offset = 0x6C },
                new Location { Name = "Chisinau", Latitude = 0x0178, Longitude = 0x00E7, Offset = 0x08 },
                new Location { Name = "Copenhagen", Latitude = 0x01BE, Longitude = 0x0065, Offset = 0x04 },
                new Location { Name = "Dubai", Latitude = 0x00CA, Longitude = 0x01BA, Offset = 0x10 },
                new Location { Name = "Dublin", Latitude = 0x01AB, Longitude = 0xFFCE, Offset = 0x00 },
                new Location { Name = "Geneva", Latitude = 0x0172, Longitude = 0x0031, Offset = 0x04 },
                new Location { Name = "Helsinki", Latitude = 0x01E1, Longitude = 0x00C8, Offset = 0x08 },
                new Location { Name = "Istanbul", Latitude = 0x0148, Longitude = 0x00E8, Offset = 0x08 },
                new Location { Name = "Kiev", Latitude = 0x0193, Longitude = 0x00F4, Offset = 0x08 },
                new Location { Name = "Lima", Latitude = 0xFF9F, Longitude = 0xFD97, Offset = 0x6C },
                new Location { Name = "Lisbon", Latitude = 0x0136, Longitude = 0xFFB7, Offset = 0x00 },
                new Location { Name = "Ljubljana", Latitude = 0x0171, Longitude = 0x0074, Offset = 0x04 },
                new Location { Name = "London", Latitude = 0x019C, Longitude = 0xFFFF, Offset = 0x00 },
                new Location { Name = "Luxembourg", Latitude = 0x018D, Longitude = 0x0031, Offset = 0x04 },
                new Location { Name = "Lyon", Latitude = 0x016E, Longitude = 0x0027, Offset = 0x04 },
                new Location { Name = "Madrid", Latitude = 0x0143, Longitude = 0xFFE2, Offset = 0x04 },
                new Location { Name = "Marseilles", Latitude = 0x015A, Longitude = 0x002B, Offset = 0x04 },
                new Location { Name = "Melbourne", Latitude = 0xFED2, Longitude = 0x0488, Offset = 0x28 },
                new Location { Name = "Minsk", Latitude = 0x01AF, Longitude = 0x00DC, Offset = 0x08 },
                new Location { Name = "Monaco", Latitude = 0x015E, Longitude = 0x003B, Offset = 0x04 },
                new Location { Name = "Moscow", Latitude = 0x01BE, Longitude = 0x012C, Offset = 0x10 },
                new Location { Name = "Munich", Latitude = 0x0181, Longitude = 0x005D, Offset = 0x04 },
                new Location { Name = "New Delhi", Latitude = 0x00E5, Longitude = 0x026A, Offset = 0x16 },
                new Location { Name = "New York, NY", Latitude = 0x0145, Longitude = 0xFDAF, Offset = 0x6C },
                new Location { Name = "Nicosia", Latitude = 0x0119, Longitude = 0x010B, Offset = 0x08 },
                new Location { Name = "Olympia, WA", Latitude = 0x0178, Longitude = 0xFC28, Offset = 0x60 },
                new Location { Name = "Oslo", Latitude = 0x01DF, Longitude = 0x0056, Offset = 0x04 },
                new Location { Name = "Paris", Latitude = 0x0187, Longitude = 0x0013, Offset = 0x04 },
                new Location { Name = "Phoenix, AZ", Latitude = 0x010B, Longitude = 0xFC80, Offset = 0x64 },
                new Location { Name = "Prague", Latitude = 0x0191, Longitude = 0x0073, Offset = 0x04 },
                new Location { Name = "Reykjavik", Latitude = 0x0201, Longitude = 0xFF50, Offset = 0x00 },
                new Location { Name = "Riga", Latitude = 0x01C7, Longitude = 0x00C1, Offset = 0x08 },
                new Location { Name = "Riyadh", Latitude = 0x00C5, Longitude = 0x0175, Offset = 0x0C },
                new Location { Name = "Rome", Latitude = 0x014F, Longitude = 0x0064, Offset = 0x04 },
                new Location { Name = "San Marino", Latitude = 0x015F, Longitude = 0x0063, Offset = 0x04 },
                new Location { Name = "Salvador da Bahia", Latitude = 0xFF98, Longitude = 0xFECC, Offset = 0x74 },
                new Location { Name = "San Diego, CA", Latitude = 0x0105, Longitude = 0xFC57, Offset = 0x60 },
                new Location { Name = "Sao Paulo", Latitude = 0xFF44, Longitude = 0xFE8B, Offset = 0x74 },
                new Location { Name = "Sarajevo", Latitude = 0x015F, Longitude = 0x0093, Offset = 0x04 },
                new Location { Name = "Shanghai", Latitude = 0x00FA, Longitude = 0x03CC, Offset = 0x20 },
                new Location { Name = "Skopja", Latitude = 0x0150, Longitude = 0x00AC, Offset = 0x04 },
                new Location { Name = "Sofia", Latitude = 0x0155, Longitude = 0x00BA, Offset = 0x08 },
                new Location { Name = "Stockholm", Latitude = 0x01DB, Longitude = 0x0091, Offset = 0x04 },
                new Location { Name = "Sydney", Latitude = 0xFEF1, Longitude = 0x04B9, Offset = 0x28 },
                new Location { Name = "Tallinn", Latitude = 0x01DB, Longitude = 0x00C6, Offset = 0x08 },
                new Location { Name = "Tbilisi", Latitude = 0x014E, Longitude = 0x0166, Offset = 0x10 },
                new Location { Name = "Tel Aviv", Latitude = 0x0101, Longitude = 0x0116, Offset = 0x0C },
                new Location { Name = "Tirana", Latitude = 0x014B, Longitude = 0x009F, Offset = 0x04 },
                new Location { Name = "Vaduz", Latitude = 0x0179, Longitude = 0x004C, Offset = 0x04 },
                new Location { Name = "Valletta", Latitude = 0x011F, Longitude = 0x0074, Offset = 0x04 },
                new Location { Name = "Vienna", Latitude = 0x0182, Longitude = 0x0083, Offset = 0x04 },
                new Location { Name = "Vilnius", Latitude = 0x01B5, Longitude = 0x00CB, Offset = 0x08 },
                new Location { Name = "Warsaw", Latitude = 0x01A2, Longitude = 0x00A8, Offset = 0x04 },
                new Location { Name = "Yerevan", Latitude = 0x0141, Longitude = 0x0164, Offset = 0x10 },
                new Location { Name = "Zagreb", Latitude = 0x016E, Longitude = 0x0080, Offset = 0x04 },
            };

        /// <summary>
        /// Latitude, Longitude and Offset are kept in raw or decoded form, and the derived
        /// properties and GetUTCFromOffset produce readable values from them.
        /// </summary>
        public class Location
        {

            public string Name { get; set; }
            /// <summary>
            /// Raw 16-bit value that LatitudeValue reads as signed, so anything at or above 0x8000
            /// counts as negative.
            /// </summary>
            public ushort Latitude { get; set; }

            public ushort Longitude { get; set; }

            public double LatitudeValue
            {
                get
                {
                    // Reinterpreting the value as short makes the top half of the ushort range
                    // negative: 0xFFF8 becomes -8 and gives -1.0, while 0x0010 gives 16 / 8 = 2.0.
                    return (short)(Latitude) / 8.0;
                }
            }

            public double LongitudeValue
            {
                get
                {
                    // Uses the same signed reinterpretation and divide-by-8 scale as
                    // LatitudeValue.
                    return (short)(Longitude) / 8.0;
                }
            }

            /// <summary>
            /// Holds the offset already decoded to hours; only the Offset setter writes it.
            /// </summary>
            private double offset;
            public double Offset
            {
                get
                {
                    return offset;
                }
                set
                {
                    // The setter always decodes its input, so it must be given the raw encoded
                    // value; assigning an already decoded 2.0 would store 0.5.
                    offset = GetConvertedOffset(value);
                }
            }

            private double GetConvertedOffset(double value)
            {
                // Raw values up to 0x40 (64) are positive quarter-hours, so 22 gives 5.5. Larger
                // values have 128 subtracted first, so 108 gives -20 / 4 = -5.0. Either way the
                // result is a multiple of 0.25.
                if (value <= 0x40)
                    value = (value / 4.0);
                else
                    value = ((value - 128) / 4.0);

                return value;
            }

            /// <summary>
            /// gets the value of offset in EcgLocation.Location class and calculates the UTC offset from it
            /// </summary>
            /// <param name="offset"></param>
            /// <returns></returns>
            public string GetUTCFromOffset(double offset)
            {

                // Works on the offset argument, not on this instance's Offset, and expects an
                // already decoded hour value such as the one Offset returns.
                string strUTC = "UTC+00:00";

                string Hours;
                string Min = "0";

                // Splits the invariant-culture text at the decimal point: 5.5 gives "5" and "5",
                // -3.25 gives "-3" and "25", and a whole number gives a single part.
                string[] sTime = offset.ToString(CultureInfo.InvariantCulture).Split('.');
                Hours = Convert.ToInt32(sTime[0]).ToString();
                // Hours keeps only the magnitude, and the sign is added from offset below. That
                // also covers -0.5, whose integer part "-0" does not compare as negative.
                if (Convert.ToDouble(sTime[0]) < 0)
                    Hours = (Convert.ToInt32(sTime[0]) * -1).ToString();

                // The fractional digits are padded to two places, read as hundredths of an hour,
                // and multiplied by 0.6 to get minutes: "5" becomes 50 and then 30, "25" gives 15,
                // and "75" gives 45.
                if (sTime.Count() == 2)
                    Min = ((Convert.ToInt32(sTime[1].PadRight(2, '0')) * 0.6)).ToString();

                // Hours are padded to two digits, and the single-digit default "0" becomes "00":
                // 5.5 gives "05:30", and -3.25 gives "03:15" before its sign is added.
                string strOffSet = string.Format("{0}:{1}", Hours.PadLeft(2, '0'), Min.PadRight(2, '0'));

                // Zero takes the plus branch, so 0 gives "UTC+00:00", while -0.5 gives
                // "UTC-00:30".
                if (offset >= 0)
                    strUTC = "UTC+" + strOffSet;
                else if (offset < 0)
                    strUTC = "UTC-" + strOffSet;

                return strUTC;

            }

            /// <summary>
            /// Compares the Latitude, Longitude and Offset of the Coordinates
            /// </summary>
            /// <param name="loc"></param>
            /// <returns></returns>
            public bool CoordinatesEquals(Location loc)
            {
                // Name is not compared, so a table entry and a "Customized" entry with the same
                // values count as equal here. Offset is compared as decoded doubles, and loc must
                // not be null.
                bool status = true;

                status &= this.Longitude == loc.Longitude;
                status &= this.Latitude == loc.Latitude;
                status &= this.Offset == loc.Offset;

                return status;
            }
        }
    }
}
