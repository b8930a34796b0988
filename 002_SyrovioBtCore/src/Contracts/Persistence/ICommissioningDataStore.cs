/*
 * Adds filter-based queries to the commissioning store: counting and loading matching entries, and
 * a count without date that returns a FilterCountResult.
 */
using Syrovio.Bt.Core.Models.App;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface ICommissioningDataStore : IDataStore<Commissioning>
    {
        Task<int> CountFilteredCommissioningsAsync(Filter filter);

        Task<List<Commissioning>> LoadFilteredCommissioningsAsync(Filter filter);

        Task<FilterCountResult> CountFilteredCommissioningsWithoutDateAsync(Filter filter);
    }
}
