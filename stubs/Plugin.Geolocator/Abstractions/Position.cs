// Stand-in for Plugin.Geolocator.Abstractions.Position: the members the code calls.
using System;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Accuracy { get; set; }
    }
}
