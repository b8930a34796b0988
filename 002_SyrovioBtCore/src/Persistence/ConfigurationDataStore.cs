/*
 * Persists controller configurations together with their child objects and keeps an in-memory
 * catalogue of preset room profiles per controller type. Every write first passes the entity
 * through the adapter and then saves the result with its children. Reads by key match on Name
 * instead of the primary-key lookup the base class uses. Presets never touch the database:
 * CreatePresetConfigurations must run for a controller type before GetPresetConfiguration or
 * IsPresetConfiguration can find anything for it, otherwise they see an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using ControllerTypes = Syrovio.Bt.Core.ControllerCommunication.ControllerTypes;
using SQLiteNetExtensions.Attributes;
using SQLiteNetExtensionsAsync.Extensions;
using ProfileType = Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.ProfileType;

namespace Syrovio.Bt.Core.Persistence
{
    public class ConfigurationDataStore : DataStoreBase<ControllerCommunication.Controller.Configuration.Configuration>, IConfigurationDataStore
    {
        /// <summary>
        /// Preset lists keyed by controller type, filled only by CreatePresetConfigurations and
        /// kept for the lifetime of this store.
        /// </summary>
        protected readonly IDictionary<ControllerTypes, IReadOnlyList<ControllerCommunication.Controller.Configuration.Configuration>> PresetConfigurations;


        public ConfigurationDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
            PresetConfigurations = new Dictionary<ControllerTypes, IReadOnlyList<ControllerCommunication.Controller.Configuration.Configuration>>();
        }

        /// <summary>
        /// Existence means a stored configuration with the same Name, so for CanSaveAsync two
        /// configurations with equal names count as the same one.
        /// </summary>
        public override async Task<bool> ExistsAsync(ControllerCommunication.Controller.Configuration.Configuration entity)
        {
            return null != await LoadAsync(entity.Name);
        }

        /// <summary>
        /// Inserts the new Configuration built by CreatePersistableAdapter together with its
        /// related child rows.
        /// </summary>
        public override async Task InsertAsync(ControllerCommunication.Controller.Configuration.Configuration entity)
        {
            await EnsureTableCreated;
            await Connection.InsertWithChildrenAsync(CreatePersistableAdapter(entity));
        }

        public override async Task UpdateAsync(ControllerCommunication.Controller.Configuration.Configuration entity)
        {
            await EnsureTableCreated;
            await Connection.UpdateWithChildrenAsync(CreatePersistableAdapter(entity));
        }

        /// <summary>
        /// InsertOrReplaceWithChildrenAsync replaces a row with the same primary key instead of
        /// failing on the conflict as a plain insert would.
        /// </summary>
        public override async Task SaveOrUpdateAsync(ControllerCommunication.Controller.Configuration.Configuration entity)
        {
            await EnsureTableCreated;
            await Connection.InsertOrReplaceWithChildrenAsync(CreatePersistableAdapter(entity));
        }

        /// <summary>
        /// Loads every configuration whose Name equals the key, with children filled in, and takes
        /// the first, so null comes back when nothing matches.
        /// </summary>
        public override async Task<ControllerCommunication.Controller.Configuration.Configuration> LoadAsync(object someKey)
        {
            await EnsureTableCreated;
            var result = await Connection.GetAllWithChildrenAsync<ControllerCommunication.Controller.Configuration.Configuration>(c => c.Name.Equals(someKey));
            return result.FirstOrDefault();
        }

        public override async Task<List<ControllerCommunication.Controller.Configuration.Configuration>> LoadAllAsync()
        {
            await EnsureTableCreated;
            return await Connection.GetAllWithChildrenAsync<ControllerCommunication.Controller.Configuration.Configuration>();
        }

        /// <summary>
        /// Returns an empty list rather than null for a type whose presets were never created, so
        /// callers can enumerate without a null check.
        /// </summary>
        public IReadOnlyList<ControllerCommunication.Controller.Configuration.Configuration> GetPresetConfigurations(ControllerTypes controllerType)
        {
            if (!PresetConfigurations.ContainsKey(controllerType))
            {
                return new List<ControllerCommunication.Controller.Configuration.Configuration>();
            }

            return PresetConfigurations[controllerType];
        }

        /// <summary>
        /// Replaces any earlier presets for the type, so calling again with another firmware
        /// version rebuilds all six profiles for that version, one configuration per profile in
        /// this fixed order.
        /// </summary>
        public void CreatePresetConfigurations(ControllerTypes type, Version fwVersion)
        {
            PresetConfigurations[type] = new List<ControllerCommunication.Controller.Configuration.Configuration>
            {
                new ControllerCommunication.Controller.Configuration.Configuration(ProfileType.SingleOffice, type, fwVersion),
                new ControllerCommunication.Controller.Configuration.Configuration(ProfileType.Corridors, type, fwVersion),
                new ControllerCommunication.Controller.Configuration.Configuration(ProfileType.Stairs, type, fwVersion),
                new ControllerCommunication.Controller.Configuration.Configuration(ProfileType.MeetingRoom, type, fwVersion),
                new ControllerCommunication.Controller.Configuration.Configuration(ProfileType.OpenPlanOffice, type, fwVersion),
                new ControllerCommunication.Controller.Configuration.Configuration(ProfileType.Toilet, type, fwVersion),
            };
        }

        public bool IsPresetConfiguration(string configurationName, ControllerTypes controllerType)
        {
            return GetPresetConfiguration(configurationName, controllerType) != null;
        }

        /// <summary>
        /// Matches by exact, case-sensitive Name within the type's presets and returns null when
        /// the type has no presets or no name matches.
        /// </summary>
        public ControllerCommunication.Controller.Configuration.Configuration GetPresetConfiguration(string name, ControllerTypes controllerType)
        {
            var configurations = GetPresetConfigurations(controllerType);

            return configurations.FirstOrDefault(configuration => configuration.Name == name);
        }

        /// <summary>
        /// Insert, update, upsert here and the base RemoveAsync all go through this, so the store
        /// always writes a new Configuration built from the entity rather than the caller's
        /// instance.
        /// </summary>
        protected override ControllerCommunication.Controller.Configuration.Configuration CreatePersistableAdapter(ControllerCommunication.Controller.Configuration.Configuration entity)
        {
            return new ControllerCommunication.Controller.Configuration.Configuration(entity);
        }
    }
}
