/*
 * Stores configurations looked up by Name and serves preset configurations per controller type
 * without touching the database. Presets are built the first time a type is requested and are then
 * cached in a dictionary for the life of the store. Every write goes through
 * CreatePersistableAdapter, which hands the database a new Configuration built from the caller's
 * entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Contracts.Persistence;

namespace Syrovio.Xamarin.Core.Persistence
{
    public class ConfigurationDataStore : DataStoreBase<Configuration>, IConfigurationDataStore
    {
        /// <summary>
        /// Holds one preset list per controller type. A type is filled on its first request, and
        /// later calls return that same list and the same Configuration objects.
        /// </summary>
        protected readonly IDictionary<ControllerType, IReadOnlyList<Configuration>> PresetConfigurations;

        public ConfigurationDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
            PresetConfigurations = new Dictionary<ControllerType, IReadOnlyList<Configuration>>();
        }

        /// <summary>
        /// Existence is checked by Name, because LoadAsync is overridden to search by Name instead
        /// of the primary key.
        /// </summary>
        public async override Task<bool> ExistsAsync(Configuration entity)
        {
            var configuration = await LoadAsync(entity.Name);
            return configuration != null;
        }

        /// <summary>
        /// Replaces the primary-key lookup: it returns the first row whose Name equals the key, or
        /// null when none does.
        /// </summary>
        public async override Task<Configuration> LoadAsync(object someKey)
        {
            await EnsureTableCreated;
            return
                await
                    Connection.FindAsync<Configuration>(
                        configuration => configuration.Name.Equals(someKey));
        }

        public IReadOnlyList<Configuration> GetPresetConfigurations(ControllerType controllerType)
        {
            // Builds the presets lazily, so only requested controller types are ever cached.
            if (!PresetConfigurations.ContainsKey(controllerType))
            {
                CreatePresets(controllerType);
            }

            return PresetConfigurations[controllerType];
        }

        /// <summary>
        /// Create the list of preset configuration for the mentioned controller profile
        /// </summary>
        /// <param name="type">The type of controller for the preset configuration</param>
        private void CreatePresets(ControllerType type)
        {
            // Creates six profiles in a fixed order; that order is the order callers see.
            PresetConfigurations[type] = new List<Configuration>
            {
                new Configuration(ProfileType.SingleOffice, type),
                new Configuration(ProfileType.Corridors, type),
                new Configuration(ProfileType.Stairs, type),
                new Configuration(ProfileType.MeetingRoom, type),
                new Configuration(ProfileType.OpenPlanOffice, type),
                new Configuration(ProfileType.Toilet, type)
            };
        }

        public Configuration GetPresetConfiguration(string name , ControllerType controllerType)
        {
            // Builds the presets if needed, then returns the first one with that name, or null
            // when no preset has it.
            return GetPresetConfigurations(controllerType).FirstOrDefault(configuration => configuration.Name == name);
        }

        /// <summary>
        /// Writes receive a new Configuration constructed from the entity rather than the caller's
        /// instance.
        /// </summary>
        protected override Configuration CreatePersistableAdapter(Configuration entity)
        {
            return new Configuration(entity);
        }
    }
}
