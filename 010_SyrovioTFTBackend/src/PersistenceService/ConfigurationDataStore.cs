using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.DatabaseService;
using Syrovio.TFTBackend.DatabaseService.Contracts;

namespace Syrovio.TFTBackend.PersistenceService
{
    /// <summary>
    /// The catalogue of stored device descriptions (table EcgDeviceInfo). Device descriptions and osrtup files (family
    /// variants) stand in the same table, told apart by IsOsrtup. A record's picture is kept as "id.png" in the
    /// database folder.
    /// </summary>
    public class ConfigurationDataStore : DataStoreBase<EcgDeviceInfo>, IConfigurationDataStore
    {
        public ConfigurationDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        public override async Task<bool> ExistsAsync(EcgDeviceInfo entity)
        {
            return await LoadAsync(entity.Id) != null;
        }

        public async Task<bool> IsDatabasePrePopulated()
        {
            return await CountAllAsync() > 0;
        }

        /// <summary>
        /// The device description for the selector: the one for the same hardware version if there is one, else one
        /// for the same GTIN and firmware version; null when there is none.
        /// </summary>
        public async Task<EcgDeviceInfo> LoadAllConfigurationsWithGtin(EcgSelector selector)
        {
            await EnsureTableCreated;
            var candidates = await Connection.Table<EcgDeviceInfo>().Where(d => d.Gtin == selector.Gtin && !d.IsOsrtup).ToListAsync();
            var sameFirmware = candidates.Where(d => d.Selector.StartsWith($"{selector.Gtin}-{selector.FWVersion}-")).ToList();
            return sameFirmware.FirstOrDefault(d => d.Selector == selector.ToString()) ?? sameFirmware.FirstOrDefault();
        }

        public async Task<List<string>> LoadAllConfigurationsNames()
        {
            return (await LoadAllAsync()).Select(d => d.FileName).ToList();
        }

        public Task<List<EcgDeviceInfo>> LoadAllConfigurationEcgDeviceInfos() => LoadAllAsync();

        public async Task<int> InsertConfiguration(EcgDeviceInfo entity)
        {
            await InsertAsync(entity);
            return entity.Id;
        }

        public string GetFileName(int id, string extension)
        {
            return Path.Combine(DatabaseDirectory, id + "." + extension.TrimStart('.'));
        }

        public async Task<List<EcgDeviceInfo>> LoadAllOstrupConfigurations()
        {
            await EnsureTableCreated;
            return await Connection.Table<EcgDeviceInfo>().Where(d => d.IsOsrtup).ToListAsync();
        }

        public async Task<bool> IsHashExisting(string hash)
        {
            await EnsureTableCreated;
            return await Connection.Table<EcgDeviceInfo>().Where(d => d.Hash == hash).CountAsync() > 0;
        }

        public async Task<List<EcgDeviceInfo>> LoadAllOstrudConfigurations()
        {
            await EnsureTableCreated;
            return await Connection.Table<EcgDeviceInfo>().Where(d => !d.IsOsrtup).ToListAsync();
        }
    }
}
