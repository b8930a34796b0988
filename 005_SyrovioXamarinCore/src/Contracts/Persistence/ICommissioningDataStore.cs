using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface ICommissioningDataStore : IDataStore<Commissioning>
	{
		/// <summary>
		/// Counts the filtered commissionings.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns></returns>
		Task<int> CountFilteredCommissioningsAsync(Filter filter);

		/// <summary>
		/// Loads the filtered (by name) commissionings sortd  (ascending or descending) by name or date.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns></returns>
		Task<List<Commissioning>> LoadFilteredCommissioningsAsync(Filter filter);
		/// <summary>
		/// Counts the filtered (by name) commissionings.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns></returns>
		Task<FilterCountResult> CountFilteredCommissioningsWithoutDateAsync(Filter filter);
	}
}
