/*
 * Stores the current commissioning record through the base table operations; only existence is
 * specialised, true when a row with the same Id is found.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Models.App;

namespace Syrovio.Bt.Core.Persistence
{
    public class CurrentCommissioningDataStore : DataStoreBase<CurrentCommissioning>, ICurrentCommissioningDataStore
    {
        public CurrentCommissioningDataStore(IConnectionProvider connectionProvider) : base(connectionProvider) { }

        public override async Task<bool> ExistsAsync(CurrentCommissioning entity)
        {
            return null != await LoadAsync(entity.Id);
        }
    }
}
