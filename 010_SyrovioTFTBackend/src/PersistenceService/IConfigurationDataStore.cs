/*
 * Specialises the generic store for EcgDeviceInfo with configuration queries by selector, name, id
 * and hash. InsertConfiguration returns an int, unlike the inherited InsertAsync. GetFileName
 * synchronously returns a file name for an id and an extension.
 */
using Syrovio.TFTBackend.DatabaseService.Contracts;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.TFTBackend.BaseTypes;

namespace Syrovio.TFTBackend.PersistenceService
{
    public interface IConfigurationDataStore : IDataStore<EcgDeviceInfo>
    {
        Task<bool> IsDatabasePrePopulated();

        Task<EcgDeviceInfo> LoadAllConfigurationsWithGtin(EcgSelector selector);

        Task<List<string>> LoadAllConfigurationsNames();

        Task<List<EcgDeviceInfo>> LoadAllConfigurationEcgDeviceInfos();

        Task<int> InsertConfiguration(EcgDeviceInfo entity);

        string GetFileName(int id, string extension);

        Task<List<EcgDeviceInfo>> LoadAllOstrupConfigurations();

        Task<bool> IsHashExisting(string hash);

        Task<List<EcgDeviceInfo>> LoadAllOstrudConfigurations();
    }
}
