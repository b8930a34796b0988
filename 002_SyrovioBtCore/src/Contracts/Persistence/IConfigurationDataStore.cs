/*
 * Stores configurations and manages presets per controller type: it lists them, gets one by name,
 * creates them, and tests whether a name is a preset.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface IConfigurationDataStore : IDataStore<Configuration>
    {
        IReadOnlyList<Configuration> GetPresetConfigurations(ControllerTypes controllerType);

        Configuration GetPresetConfiguration(string name, ControllerTypes controllerType);

        /// <summary>
        /// Creation also takes the firmware version, while the lookups need only the type and the
        /// name.
        /// </summary>
        void CreatePresetConfigurations(ControllerTypes controllerType, Version controllerFwVersion);

        bool IsPresetConfiguration(string configurationName, ControllerTypes controllerType);
    }
}
