using System.Threading;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Contracts
{
	public interface ILocationService
	{
		Task<Location> GetLocationAsync(
			CancellationToken cancellationToken = default(CancellationToken));

		bool IsLocationAvailable { get; }

		/// <summary>
		/// Updated the Street Address of teh location with the address identified by the Geocoder. Should be called only after call of <see cref="GetLocationAsync"/>.
		/// 
		/// If the geocoder was successful and found an address, the StreetAddress is replaced with this one.
		/// </summary>
		/// <returns>True when the StreetAddress was updated, otherwise False.</returns>
		Task<bool> UpdateStreetAddressAsync(Location location);
	}
}
