/*
 * Holds a fixed table of named places in an encoded form and decodes the values on read. Latitude
 * and Longitude are unsigned 16-bit values reinterpreted as signed eighths of a degree, and Offset
 * is set from a raw code that its setter turns into UTC hours. GetSelectedLocation looks up an
 * entry by encoded coordinates and offset, falling back to a new "Customized" entry.
 * GetUTCFromOffset renders a decoded offset as a "UTC±hh:mm" string. The static constructor fills
 * the shared Locations list once, before the class is first used.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.TFTBackend.LocationService
{
    public static class EcgLocation
    {
        /// <summary>
        /// One table entry; coordinates stay encoded, and only the *Value properties and Offset
        /// return decoded numbers.
        /// </summary>
        public class Location
        {
            /// <summary>
            /// Holds the decoded offset in hours, never the raw code.
            /// </summary>
            private double offset;
           
            /// <summary>
            /// Display name; GetSelectedLocation gives "Customized" to entries that are not in the
            /// table.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Encoded latitude in two's-complement eighths of a degree held in a ushort, so 419 is
            /// 52.375° and 65409 is −15.875°.
            /// </summary>
            public ushort Latitude { get; set; }
            /// <summary>
            /// Encoded in the same way as Latitude; 65535 decodes to −0.125° and 64860 to −84.5°.
            /// </summary>
            public ushort Longitude { get; set; }

            public double LatitudeValue 
            {
                // The short cast reinterprets values above 32767 as negative before dividing by 8,
                // which gives 0.125° steps over roughly −4096 to 4096 degrees.
                get { return (short)Latitude / 8.0; }
            }
            public double LongitudeValue
            {
                get { return (short)Longitude / 8.0; }
            }
            /// <summary>
            /// The setter expects the raw code and stores hours. Assigning an already converted
            /// value converts it a second time: setting 4 and then copying Offset (1.0) into
            /// another Location yields 0.25.
            /// </summary>
            public double Offset
            {
                get { return offset; }
                set { offset = GetConvertedOffset(value); }
            }

            /// <summary>
            /// Codes 0–64 are positive quarter hours; codes above 64 count down from 128, so 65–127
            /// cover −15.75 to −0.25 hours, and codes above 128 become positive again.
            /// </summary>
            private double GetConvertedOffset(double value)
            {
                // Code 64 itself still counts as positive: 16.0 hours.
                if (value <= 64)
                {
                    // New Delhi's code 22 gives 5.5 hours, and Melbourne's 40 gives 10.0.
                    value = value / 4.0;
                }
                else
                {
                    // New York's code 108 gives (108 − 128) / 4 = −5.0 hours, and Brasilia's 116
                    // gives −3.0.
                    value = (value - 128)/4.0;
                }
                return value;
            }

            /// <summary>
            /// Formats decoded hours as "UTC±hh:mm" by splitting the invariant-culture text at the
            /// decimal point. For −3.5 the parts are "-3" and "5"; the whole part loses its sign
            /// and becomes "03", the fraction is padded to "50" and scaled by 0.6 to 30, and the
            /// result is "UTC-03:30".
            /// </summary>
            public string GetUTCFromOffset(double offset)
            {
                string utcValue = "UTC+00:00";
                // Minute text for offsets with no fractional part; it is padded to "00" further
                // down.
                var min = "0";


                // Invariant culture keeps "." as the separator whatever the device culture, so 5.5
                // splits into "5" and "5".
                var offsetStrArray = offset.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');

                /// In some cases, the offset is taken as "-3" when measured value is -3.3
                /// It is then not recognized by the UTC converter which expects -3.3 -> We cannot modify the offset value as it will always expected to be -3
                /// The below code changes is used to fix the bug

                var offsetInt = System.Convert.ToInt32(offsetStrArray[0]).ToString();
                // The sign is dropped here and restored from the full offset further down. This
                // also covers −0.5: its whole part "-0" parses as 0, yet the output is
                // "UTC-00:30".
                if (System.Convert.ToDouble(offsetStrArray[0]) < 0)
                {
                    offsetInt = (-System.Convert.ToInt32(offsetStrArray[0])).ToString();
                }

                // The fraction is read as hundredths of an hour: "75" becomes 45 minutes, and a
                // single digit such as "5" is first padded to "50", i.e. 30 minutes.
                if (offsetStrArray.Count() == 2)
                    min = (System.Convert.ToInt32(offsetStrArray[1].PadRight(2, '0')) * 0.6).ToString(); // 60 min / 100 = 0.6

                // Both parts come out at least two characters long: whole hours are padded on the
                // left (5 → "05") and minutes on the right.
                var parameter = string.Format("{0}:{1}", offsetInt.PadLeft(2, '0'), min.PadRight(2, '0'));

                // The sign comes from the full offset, so zero is written with "+".
                if (offset >= 0)
                    utcValue = "UTC+" + parameter;
                else if (offset < 0)
                    utcValue = "UTC-" + parameter;
                return utcValue;
            }

            public bool CoordinatesEquals(Location loc)
            {
                // Compares encoded coordinates and decoded offsets but ignores Name, so a
                // "Customized" entry equals a table entry with the same values.
                return Longitude == loc.Longitude && Latitude == loc.Latitude && Offset == loc.Offset;
            }
        }

        /// <summary>
        /// Shared list that anyone can reassign; the static constructor fills it and
        /// GeoLocationService.GetLocations returns it as is, so changes made through either are
        /// seen everywhere.
        /// </summary>
        public static List<Location> Locations;

        /// <summary>
        /// Takes the encoded values: latitude and longitude as stored in the ushort fields, and the
        /// offset as its raw code.
        /// </summary>
        public static Location GetSelectedLocation(int latitude, int longitude, int offset)
        {
            // A null list gives null rather than a "Customized" entry.
            if (Locations != null)
            {
                // A throwaway Location runs the raw code through the same setter, so it can be
                // compared with the stored hours: 108 becomes −5.0.
                var convertedOffset = new Location { Offset = offset }.Offset;
                // Latitude and longitude are compared as encoded ints, so a southern latitude must
                // be passed in its unsigned form, such as 65409 rather than −127; the first match
                // in list order wins.
                var selectedLocation = Locations.Where(x => (x.Latitude == latitude) && (x.Longitude == longitude) && (x.Offset == convertedOffset)).FirstOrDefault();
                // With no match, a new entry named "Customized" is built from the arguments. The
                // ushort casts wrap negative ints, so −1 becomes 65535, and the new entry is not
                // added to Locations.
                if (selectedLocation != null)
                    return selectedLocation;
                else
                    return new Location { Name = "Customized", Latitude = (ushort)latitude, Longitude = (ushort)longitude, Offset = offset };
            }
            // Reached only when Locations has been set to null.
            return null;
        }

        /// <summary>
        /// Contains all locatios stored in ECG.
        /// </summary>
        // http://www.latlong.net/
        // http://www.freemaptools.com/elevation-finder.htm
        // http://greenwichmeantime.com/
        // conertor calc => http://www.eccsf.org/conversion/Codeplug_spec/GPS_Locations.htm
        static EcgLocation()
        {
            // Each entry gives Latitude and Longitude in encoded eighths of a degree and Offset as
            // a raw code that its setter decodes. Atlanta's 270, 64860 and 108 become 33.75°,
            // −84.5° and −5 hours; Sydney's 65265, 1209 and 40 become −33.875°, 151.125° and 10
            // hours.
            Locations = new List<Location>
            {
                new Location
                {
                    // The all-zero entry decodes to 0°, 0° and 0 hours, which GetUTCFromOffset
                    // renders as "UTC+00:00".
                    Name = "Default",
                    Latitude = 0,
                    Longitude = 0,
                    Offset = 0
                },
                new Location
                {
                    Name = "Amsterdam",
                    Latitude = 419,
                    Longitude = 39,
                    Offset = 4
                },
                new Location
                {
                    Name = "Ankara",
                    Latitude = 319,
                    Longitude = 263,
                    Offset = 8
                },
                new Location
                {
                    Name = "Andorra",
                    Latitude = 340,
                    Longitude = 12,
                    Offset = 4
                },
                new Location
                {
                    Name = "Athens",
                    Latitude = 304,
                    Longitude = 190,
                    Offset = 8
                },
                new Location
                {
                    Name = "Atlanta, GA",
                    Latitude = 270,
                    Longitude = 64860,
                    Offset = 108
                },
                new Location
                {
                    Name = "Austin, TX",
                    Latitude = 242,
                    Longitude = 64753,
                    Offset = 104
                },
                new Location
                {
                    Name = "Baku",
                    Latitude = 323,
                    Longitude = 399,
                    Offset = 16
                },
                new Location
                {
                    Name = "Belgrade",
                    Latitude = 359,
                    Longitude = 164,
                    Offset = 4
                },
                new Location
                {
                    Name = "Berlin",
                    Latitude = 420,
                    Longitude = 107,
                    Offset = 4
                },
                new Location
                {
                    Name = "Bern",
                    Latitude = 376,
                    Longitude = 60,
                    Offset = 4
                },
                new Location
                {
                    Name = "Bogota",
                    Latitude = 36,
                    Longitude = 64943,
                    Offset = 108
                },
                new Location
                {
                    Name = "Brasilia",
                    Latitude = 65409,
                    Longitude = 65153,
                    Offset = 116
                },
                new Location
                {
                    Name = "Bratislava",
                    Latitude = 385,
                    Longitude = 137,
                    Offset = 4
                },
                new Location
                {
                    Name = "Brussels",
                    Latitude = 407,
                    Longitude = 35,
                    Offset = 4
                },
                new Location
                {
                    Name = "Bucharest",
                    Latitude = 355,
                    Longitude = 209,
                    Offset = 8
                },
                new Location
                {
                    Name = "Budapest",
                    Latitude = 380,
                    Longitude = 152,
                    Offset = 4
                },
                new Location
                {
                    Name = "Buenos Aires",
                    Latitude = 65259,
                    Longitude = 65068,
                    Offset = 116
                },
                new Location
                {
                    Name = "Cape Town",
                    Latitude = 65265,
                    Longitude = 147,
                    Offset = 8
                },
                new Location
                {
                    Name = "Cheyenne, WY",
                    Latitude = 329,
                    Longitude = 64697,
                    Offset = 100
                },
                new Location
                {
                    Name = "Chicago, IL",
                    Latitude = 215,
                    Longitude = 64777,
                    Offset = 108
                },
                new Location
                {
                    Name = "Chisinau",
                    Latitude = 376,
                    Longitude = 231,
                    Offset = 8
                },
                new Location
                {
                    Name = "Copenhagen",
                    Latitude = 446,
                    Longitude = 101,
                    Offset = 4
                },
                new Location
                {
                    Name = "Dubai",
                    Latitude = 202,
                    Longitude = 442,
                    Offset = 16
                },
                new Location
                {
                    Name = "Dublin",
                    Latitude = 427,
                    Longitude = 65486,
                    Offset = 0
                },
                new Location
                {
                    Name = "Geneva",
                    Latitude = 370,
                    Longitude = 49,
                    Offset = 4
                },
                new Location
                {
                    Name = "Helsinki",
                    Latitude = 481,
                    Longitude = 200,
                    Offset = 8
                },
                new Location
                {
                    Name = "Istanbul",
                    Latitude = 328,
                    Longitude = 232,
                    Offset = 8
                },
                new Location
                {
                    Name = "Kiev",
                    Latitude = 403,
                    Longitude = 244,
                    Offset = 8
                },
                new Location
                {
                    Name = "Lima",
                    Latitude = 65439,
                    Longitude = 64919,
                    Offset = 108
                },
                new Location
                {
                    Name = "Lisbon",
                    Latitude = 310,
                    Longitude = 65463,
                    Offset = 0
                },
                new Location
                {
                    Name = "Ljubljana",
                    Latitude = 369,
                    Longitude = 116,
                    Offset = 4
                },
                new Location
                {
                    Name = "London",
                    Latitude = 412,
                    Longitude = 65535,
                    Offset = 0
                },
                new Location
                {
                    Name = "Luxembourg",
                    Latitude = 397,
                    Longitude = 49,
                    Offset = 4
                },
                new Location
                {
                    Name = "Lyon",
                    Latitude = 366,
                    Longitude = 39,
                    Offset = 4
                },
                new Location
                {
                    Name = "Madrid",
                    Latitude = 323,
                    Longitude = 65506,
                    Offset = 4
                },
                new Location
                {
                    Name = "Marseilles",
                    Latitude = 346,
                    Longitude = 43,
                    Offset = 4
                },
                new Location
                {
                    Name = "Melbourne",
                    Latitude = 65234,
                    Longitude = 1160,
                    Offset = 40
                },
                new Location
                {
                    Name = "Minsk",
                    Latitude = 431,
                    Longitude = 220,
                    Offset = 8
                },
                new Location
                {
                    Name = "Monaco",
                    Latitude = 350,
                    Longitude = 59,
                    Offset = 4
                },
                new Location
                {
                    Name = "Moscow",
                    Latitude = 446,
                    Longitude = 300,
                    Offset = 16
                },
                new Location
                {
                    Name = "Munich",
                    Latitude = 385,
                    Longitude = 93,
                    Offset = 4
                },
                new Location
                {
                    Name = "New Delhi",
                    Latitude = 229,
                    Longitude = 618,
                    Offset = 22
                },
                new Location
                {
                    Name = "New York, NY",
                    Latitude = 325,
                    Longitude = 64943,
                    Offset = 108
                },
                new Location
                {
                    Name = "Nicosia",
                    Latitude = 281,
                    Longitude = 267,
                    Offset = 8
                },
                new Location
                {
                    Name = "Olympia, WA",
                    Latitude = 376,
                    Longitude = 64552,
                    Offset = 96
                },
                new Location
                {
                    Name = "Oslo",
                    Latitude = 479,
                    Longitude = 86,
                    Offset = 4
                },
                new Location
                {
                    Name = "Paris",
                    Latitude = 391,
                    Longitude = 19,
                    Offset = 4
                },
                new Location
                {
                    Name = "Phoenix, AZ",
                    Latitude = 267,
                    Longitude = 64640,
                    Offset = 100
                },
                new Location
                {
                    Name = "Prague",
                    Latitude = 401,
                    Longitude = 115,
                    Offset = 4
                },
                new Location
                {
                    Name = "Reykjavik",
                    Latitude = 513,
                    Longitude = 65360,
                    Offset = 0
                },
                new Location
                {
                    Name = "Riga",
                    Latitude = 455,
                    Longitude = 193,
                    Offset = 8
                },
                new Location
                {
                    Name = "Riyadh",
                    Latitude = 197,
                    Longitude = 373,
                    Offset = 12
                },
                new Location
                {
                    Name = "Rome",
                    Latitude = 335,
                    Longitude = 100,
                    Offset = 4
                },
                new Location
                {
                    Name = "San Marino",
                    Latitude = 351,
                    Longitude = 99,
                    Offset = 4
                },
                new Location
                {
                    Name = "Salvador da Bahia",
                    Latitude = 65432,
                    Longitude = 65228,
                    Offset = 116
                },
                new Location
                {
                    Name = "San Diego, CA",
                    Latitude = 261,
                    Longitude = 64599,
                    Offset = 96
                },
                new Location
                {
                    Name = "Sao Paulo",
                    Latitude = 65348,
                    Longitude = 65163,
                    Offset = 116
                },
                new Location
                {
                    Name = "Sarajevo",
                    Latitude = 351,
                    Longitude = 147,
                    Offset = 4
                },
                new Location
                {
                    Name = "Shanghai",
                    Latitude = 250,
                    Longitude = 972,
                    Offset = 32
                },
                new Location
                {
                    Name = "Skopja",
                    Latitude = 336,
                    Longitude = 172,
                    Offset = 4
                },
                new Location
                {
                    Name = "Sofia",
                    Latitude = 341,
                    Longitude = 186,
                    Offset = 8
                },
                new Location
                {
                    Name = "Stockholm",
                    Latitude = 475,
                    Longitude = 145,
                    Offset = 4
                },
                new Location
                {
                    Name = "Sydney",
                    Latitude = 65265,
                    Longitude = 1209,
                    Offset = 40
                },
                new Location
                {
                    Name = "Tallinn",
                    Latitude = 475,
                    Longitude = 198,
                    Offset = 8
                },
                new Location
                {
                    Name = "Tbilisi",
                    Latitude = 334,
                    Longitude = 358,
                    Offset = 16
                },
                new Location
                {
                    Name = "Tel Aviv",
                    Latitude = 257,
                    Longitude = 278,
                    Offset = 12
                },
                new Location
                {
                    Name = "Tirana",
                    Latitude = 331,
                    Longitude = 159,
                    Offset = 4
                },
                new Location
                {
                    Name = "Vaduz",
                    Latitude = 377,
                    Longitude = 76,
                    Offset = 4
                },
                new Location
                {
                    Name = "Valletta",
                    Latitude = 287,
                    Longitude = 116,
                    Offset = 4
                },
                new Location
                {
                    Name = "Vienna",
                    Latitude = 386,
                    Longitude = 131,
                    Offset = 4
                },
                new Location
                {
                    Name = "Vilnius",
                    Latitude = 437,
                    Longitude = 203,
                    Offset = 8
                },
                new Location
                {
                    Name = "Warsaw",
                    Latitude = 418,
                    Longitude = 168,
                    Offset = 4
                },
                new Location
                {
                    Name = "Yerevan",
                    Latitude = 321,
                    Longitude = 356,
                    Offset = 16
                },
                new Location
                {
                    Name = "Zagreb",
                    Latitude = 366,
                    Longitude = 128,
                    Offset = 4
                }
            };
        }
    }
}
