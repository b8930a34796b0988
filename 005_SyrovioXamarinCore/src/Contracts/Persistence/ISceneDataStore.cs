using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Models.App;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface ISceneDataStore : IDataStore<Scene>
	{
		Task<int> CountAllAsync(Guid controllerId);
		Task<List<Scene>> LoadAllAsync(Guid controllerId);
		/// <summary>
		/// Gets the scene with the given scene name.
		/// </summary>
		/// <param name="controllerId">Id of the controller.</param>
		/// <param name="sceneName">Name of the scene.</param>
		/// <returns>The scene or null</returns>
		Task<Scene> GetSceneByName(Guid controllerId, string sceneName);
	}
}
