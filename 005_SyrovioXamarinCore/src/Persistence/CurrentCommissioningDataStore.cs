/*
 * Stores current commissioning records with the generic base behaviour. The only addition is an
 * existence check that loads by the entity's Id key and reports whether a row came back.
 */
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class CurrentCommissioningDataStore : DataStoreBase<CurrentCommissioning>, ICurrentCommissioningDataStore
    {
        public CurrentCommissioningDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        { }

        public async override Task<bool> ExistsAsync(CurrentCommissioning entity)
        {
            var commissioning = await LoadAsync(entity.Id);
            return commissioning != null;
        }
    }
}
