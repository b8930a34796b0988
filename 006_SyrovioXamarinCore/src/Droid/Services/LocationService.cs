/*
 * Fills a Location's street address by reverse geocoding its coordinates with the platform
 * Geocoder, on top of the geolocator logic in LocationServiceBase.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.Content;
using Android.Locations;

using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform;

using Plugin.Geolocator.Abstractions;

using Syrovio.Xamarin.Core.Services;
using Syrovio.Xamarin.Core.Models.App;
using Location = Syrovio.Xamarin.Core.Models.App.Location;

namespace Syrovio.Xamarin.Core.Droid.Services
{
public class LocationService: LocationServiceBase
{
	/// <summary>
	/// Supplies the activity the Geocoder is created with.
	/// </summary>
	readonly IMvxAndroidCurrentTopActivity _currentActivity;

	public LocationService(IGeolocator geolocator, IMvxAndroidCurrentTopActivity currentActivity): base(geolocator)
	{
		_currentActivity = currentActivity;
	}

	/// <summary>
	/// Sets StreetAddress and returns true only when the geocoder finds an address; otherwise the
	/// location is left untouched.
	/// </summary>
	public override async Task<bool> UpdateStreetAddressAsync(Location location)
	{
		var geocoder = new Geocoder(_currentActivity.Activity);

		var addresses = await geocoder.GetFromLocationAsync(location.Latitude, location.Longitude, 1);
		if (addresses.Any())
		{
			var streetAddress = new StringBuilder();
			var address = addresses.FirstOrDefault();

			Mvx.Trace(address.ToString());

			// MaxAddressLineIndex is inclusive, so a two-line address has index 1 and both lines
			// are appended, each ending in a newline.
			for (var i = 0; i <= address.MaxAddressLineIndex; i++)
			{
				streetAddress.AppendLine(address.GetAddressLine(i));
			}
			location.StreetAddress = streetAddress.ToString();
			return true;
		}
		return false;
	}
}
}
