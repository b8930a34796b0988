/*
 * Fills in the street address of a Location by reverse geocoding its coordinates with the Android
 * Geocoder, using the current top activity as context. At most one result is requested. When one
 * comes back, its address lines are joined, one per line, into StreetAddress and true is returned.
 * Otherwise the location is left untouched and false is returned.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Locations;
using MvvmCross.Platforms.Android;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Services;
using Plugin.Geolocator.Abstractions;

namespace Syrovio.Bt.Core.Droid.Services
{
    public class LocationService : LocationServiceBase
    {
        private readonly IMvxAndroidCurrentTopActivity _currentActivity;

        public LocationService(IGeolocator geolocator, IMvxAndroidCurrentTopActivity currentActivity)
            : base(geolocator)
        {
            _currentActivity = currentActivity;
        }

        public override async Task<bool> UpdateStreetAddressAsync(Location location)
        {
            var geoCoder = new Geocoder(_currentActivity.Activity);
            var addresses = await geoCoder.GetFromLocationAsync(location.Latitude, location.Longitude, 1);

            if (addresses.Any())
            {
                var textBuilder = new StringBuilder();
                var bestLocation = addresses.FirstOrDefault();
                // MaxAddressLineIndex is inclusive, hence <=. An address with one line has index
                // 0. An address with no lines reports -1, so the loop never runs and an empty
                // string is stored.
                for (var i = 0; i <= bestLocation.MaxAddressLineIndex; i++)
                {
                    textBuilder.AppendLine(bestLocation.GetAddressLine(i));
                }

                location.StreetAddress = textBuilder.ToString();
                return true;
            }

            return false;
        }
    }
}
