/*
 * Gets a location asynchronously with an optional cancellation token, reports whether location is
 * available, and fills a location's street address, returning success.
 */
using Syrovio.Bt.Core.Models.App;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface ILocationService
    {
        Task<Location> GetLocationAsync(CancellationToken cancellationToken = default);
        bool IsLocationAvailable { get; }
        Task<bool> UpdateStreetAddressAsync(Location location);
    }
}
