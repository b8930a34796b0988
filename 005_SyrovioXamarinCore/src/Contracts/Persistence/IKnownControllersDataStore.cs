using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface IKnownControllersDataStore : IDataStore<ControllerInfo>
	{
		/// <summary>
		/// Loads the asynchronous.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns></returns>
		Task<ControllerInfo> LoadControllerByIdNumberAsync(Guid id);

		/// <summary>
		/// Gets the controller information asynchronous.
		/// </summary>
		/// <param name="serialNumber">The serialnumber to search for.</param>
		/// <returns>
		/// first controller with the given serialnumber or null
		/// </returns>
		Task<ControllerInfo> LoadControllerBySerialNumberAsync(string serialNumber);

		/// <summary>
		/// Loads the filtered controllers asynchronous by name or description in controller or filtered by project name.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <returns></returns>
		Task<List<ControllerInfo>> LoadFilteredControllersAsync(Filter filter);

		/// <summary>
		/// Loads the controllers with no project asynchronous.
		/// </summary>
		/// <returns></returns>
		Task<List<ControllerInfo>> LoadControllersWithNoProjectAsync();
	}
}
