using Syrovio.Xamarin.Core.Models.App;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface IProjectDataStore : IDataStore<Project>
	{
		Task<Project> LoadWithControllersAsync(int id);

		/// <summary>
		/// Loads the controllers of a map
		/// </summary>
		/// <param name="entity">The map to load the controllers from</param>
		/// <returns>The map with its controllers</returns>
		Task<Project> LoadControllersAsync(Project entity);
	}
}
