/*
 * Reports whether location can be used and fetches the current coordinates through an injected
 * geolocator, leaving street-address lookup to subclasses. GetLocationAsync checks the device
 * first and the setting second, then asks the geolocator for one position and copies only its
 * latitude and longitude.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts;
using Plugin.Geolocator.Abstractions;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Services
{
    public abstract class LocationServiceBase : ILocationService
    {
        private readonly IGeolocator _geolocator;

        public abstract Task<bool> UpdateStreetAddressAsync(Location location);

        protected LocationServiceBase(IGeolocator geolocator)
        {
            _geolocator = geolocator;
        }

        public bool IsLocationAvailable
        {
            get { return _geolocator.IsGeolocationAvailable && _geolocator.IsGeolocationEnabled; }
        }

        public async Task<Location> GetLocationAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Availability is checked before the enabled state, so a device without location
            // support gets the more specific message rather than "not enabled".
            if (!_geolocator.IsGeolocationAvailable)
            {
                throw new Exception("Location not available on this device.");
            }

            if (!_geolocator.IsGeolocationEnabled)
            {
                throw new Exception("Location not enabled");
            }

            // A null timeout is passed, so only the cancellation token can stop the wait.
            var position = await _geolocator.GetPositionAsync(null, cancellationToken, false);
            return new Location { Latitude = position.Latitude, Longitude = position.Longitude };
        }
    }
}
