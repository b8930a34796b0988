// Stand-in for Plugin.Geolocator (CrossGeolocator): there is no GPS receiver here, so the geolocator finds no position.
using System;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static readonly Lazy<IGeolocator> _current = new Lazy<IGeolocator>(() => new NoDeviceGeolocator());

        public static IGeolocator Current => _current.Value;
    }
}
