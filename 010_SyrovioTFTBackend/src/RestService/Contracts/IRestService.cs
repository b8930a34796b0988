/*
 * Calls an HTTP backend through generic get and post helpers and through domain calls. These cover
 * driver info, XML and picture downloads, user and programming data uploads, and file generation.
 * Several calls take waitMessage and errorMessage strings next to their payload. Streams pass
 * between calls: PostAsyncGenerateOsrtupFromOsrtur returns a MemoryStream, the type that
 * PostAsyncGenerateRptFromOsrtup accepts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.PersistenceService;
using System.IO;
using System.Net.Http;

namespace Syrovio.TFTBackend.RestService.Contracts
{
    public interface IRestService
    {
        Task<string> GetStringAsync(string url);
        Task<Stream> GetStreamAsync(string url);
        Task<HttpResponseMessage> PostAsync(string url, object content);

        Task<List<DDInfoData>> GetAsyncDDInfoDatas(string url);

        /// <summary>
        /// Takes the stored configurations and their names alongside the url, the same types that
        /// LoadAllConfigurationEcgDeviceInfos and LoadAllConfigurationsNames return.
        /// </summary>
        Task<List<DDInfoData>> GetAsyncNewDriversAvailable(string url, List<EcgDeviceInfo> configurations, List<string> configurationsNames);

        Task<Stream> GetAsyncXml(string url);

        Task<Stream> GetAsyncPicture(string url);

        Task PostAsyncUserData();

        Task PostAsyncProgrammingDataLocal(IConfiguration configuration, List<EcgProperty> properties);

        Task<IConfiguration> PostAsyncProgrammingFamilyData(MemoryStream fileStream, string gtin, string fw, string hw, string waitMessage, string errorMessage);

        Task<MemoryStream> PostAsyncGenerateOsrtupFromOsrtur(MemoryStream stream, string waitMessage, string errorMessage);

        Task<string> PostAsyncGenerateRptFromOsrtup(MemoryStream stream, string waitMessage, string errorMessage);

        Task PostAsyncProgrammingData(IConfiguration configuration, List<EcgProperty> properties);

        /// <summary>
        /// Takes all three tag types plus the configuration, a serial number and a result string.
        /// </summary>
        Task PostAsyncProgrammingResult(Nfc1Tag nfc1Tag, Nfc2Tag nfc2Tag, Nfc3Tag nfc3Tag, IConfiguration configuration, string serialNumber, string result);

        Task ImportNewConfigurations();

        Task UploadProgrammingData(IConfiguration configuration, List<EcgProperty> UserEntriesWritableProperties, string operationType);
    }
}
