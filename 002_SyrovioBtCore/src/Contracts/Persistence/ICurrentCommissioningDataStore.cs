/*
 * Data store contract for CurrentCommissioning records, adding nothing to IDataStore.
 */
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface ICurrentCommissioningDataStore : IDataStore<CurrentCommissioning>
    {
    }
}
