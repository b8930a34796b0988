/*
 * Extends the generic data store for configurations with lookups of preset configurations filtered
 * by ControllerType, either all of them as a read-only list or a single one by name.
 */
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using System.Collections.Generic;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface IConfigurationDataStore : IDataStore<Configuration>
	{
		IReadOnlyList<Configuration> GetPresetConfigurations(ControllerType controllerType);
		Configuration GetPresetConfiguration(string name, ControllerType controllerType);
	}
}
