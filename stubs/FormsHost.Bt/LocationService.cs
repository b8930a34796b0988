// Stand-in for 003 Droid/Services/LocationService: the position comes from the geolocator (LocationServiceBase); there
// is no geocoder on this machine, so no street address is found.
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Services;

namespace FormsHost.Bt
{
    public class LocationService : LocationServiceBase
    {
        public LocationService(IGeolocator geolocator)
            : base(geolocator)
        {
        }

        public override Task<bool> UpdateStreetAddressAsync(Location location) => Task.FromResult(false);
    }
}
