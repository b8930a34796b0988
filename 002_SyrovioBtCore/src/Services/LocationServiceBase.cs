/*
 * Reads the device position through the geolocator and returns only its latitude and longitude,
 * leaving street-address lookup to subclasses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Services
{
    public abstract class LocationServiceBase : ILocationService
    {
        private readonly IGeolocator _geolocator;

        protected LocationServiceBase(IGeolocator geolocator)
        {
            _geolocator = geolocator;
        }

        public bool IsLocationAvailable => _geolocator.IsGeolocationAvailable && _geolocator.IsGeolocationEnabled;

        /// <summary>
        /// Availability is checked before enablement, so each failure throws with its own message;
        /// the cancellation token is passed on to the position request.
        /// </summary>
        public async Task<Location> GetLocationAsync(CancellationToken cancellationToken = default)
        {
            if (!_geolocator.IsGeolocationAvailable)
            {
                throw new Exception("Location not available on this device.");
            }
            if (!_geolocator.IsGeolocationEnabled)
            {
                throw new Exception("Location not enabled");
            }

            var position = await _geolocator.GetPositionAsync(token: cancellationToken);

            return new Location
            {
                Latitude = position.Latitude,
                Longitude = position.Longitude
            };
        }

        public abstract Task<bool> UpdateStreetAddressAsync(Location location);
    }
}
