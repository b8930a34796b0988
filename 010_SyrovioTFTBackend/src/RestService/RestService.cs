/*
 * Builds every request address from the stored base address plus a relative path. It then either
 * posts JSON through Upload, which catches and logs failures, or posts raw bytes through PostFile,
 * which throws on a non-success status and returns the buffered answer. ImportNewConfigurations
 * compares the catalogue's stored file names with the list the service offers, downloads each new
 * XML and picture, and hands them to the import service. HostId, from settings or else the machine
 * name, tags the uploaded data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data;
using Syrovio.TFTBackend.ImportService.Contracts;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.RestService.Contracts;

namespace Syrovio.TFTBackend.RestService
{
    /// <summary>
    /// Client of the online service. Its address is the setting RestServiceUrlKey ("T4TServiceUrl"); the paths below
    /// are relative to it. Uploads of user, programming and result data post JSON; the osrtur, osrtup and family calls
    /// post the file and get a file back. An upload that fails is logged, a conversion that fails throws.
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// Settings key holding the base address; both Url here and T4TUrls read it.
        /// </summary>
        public const string RestServiceUrlKey = "T4TServiceUrl";
        public const string ToolName = "T4TField";
        /// <summary>
        /// Paths have no leading slash, so Url appends them to the base address's path instead of
        /// replacing it.
        /// </summary>
        public const string DDInfoPath = "api/dd/info";
        public const string UserDataPath = "api/userdata";
        public const string ProgrammingDataPath = "api/programmingdata";
        public const string ProgrammingDataLocalPath = "api/programmingdata/local";
        public const string ProgrammingResultPath = "api/programmingresult";
        public const string FamilyDataPath = "api/family";
        public const string OsrtupFromOsrturPath = "api/osrtup";
        public const string RptFromOsrtupPath = "api/report";

        private readonly HttpClient _httpClient;
        private readonly ISettings _settings;
        private readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// Resolved only on first use in ImportNewConfigurations, not when this service is built.
        /// </summary>
        private readonly Lazy<IImportService> _importService;

        public RestService(ISettings settings, IConfigurationDataStore configurationDataStore, Lazy<IImportService> importService, HttpClient httpClient = null)
        {
            _settings = settings;
            _configurationDataStore = configurationDataStore;
            _importService = importService;
            // Without an injected client, one is created here and kept for the service's lifetime.
            _httpClient = httpClient ?? new HttpClient();
        }

        private string HostId => _settings.GetValueOrDefault("HostId", Environment.MachineName);

        private Uri Url(string path)
        {
            // The base address is read on every call, so a changed setting applies to the next
            // request. An empty one throws before any network call; inside Upload that is caught
            // and logged.
            var baseUrl = _settings.GetValueOrDefault(RestServiceUrlKey, string.Empty);
            if (string.IsNullOrEmpty(baseUrl))
                throw new InvalidOperationException("No online service address set (setting " + RestServiceUrlKey + ")");
            // A trailing slash is added so the path is appended: base ".../t4t" with
            // "api/userdata" gives ".../t4t/api/userdata", where without the slash it would give
            // ".../api/userdata".
            return new Uri(new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"), path);
        }

        /// <summary>
        /// Every url parameter of this class is resolved by Url against the base address. An
        /// absolute address given instead would replace the base.
        /// </summary>
        public async Task<string> GetStringAsync(string url) => await _httpClient.GetStringAsync(Url(url));

        public async Task<Stream> GetStreamAsync(string url) => await _httpClient.GetStreamAsync(Url(url));

        public async Task<HttpResponseMessage> PostAsync(string url, object content)
        {
            // Serialized with Json.NET defaults, so property names go out as declared in the data
            // classes.
            var body = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
            return await _httpClient.PostAsync(Url(url), body);
        }

        public async Task<List<DDInfoData>> GetAsyncDDInfoDatas(string url)
        {
            // A JSON null body gives an empty list instead of null.
            return JsonConvert.DeserializeObject<List<DDInfoData>>(await GetStringAsync(url)) ?? new List<DDInfoData>();
        }

        /// <summary>
        /// The drivers the service offers for the field that are not stored yet (by file name of their XML).
        /// </summary>
        public async Task<List<DDInfoData>> GetAsyncNewDriversAvailable(string url, List<EcgDeviceInfo> configurations, List<string> configurationsNames)
        {
            // Stored names match without regard to case against the last segment of xmlRef, so
            // "dd/Abc.xml" counts as stored when "abc.xml" is. Only entries with scopeField set
            // are returned.
            var stored = new HashSet<string>(configurationsNames ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            return (await GetAsyncDDInfoDatas(url)).Where(d => d.scopeField && !stored.Contains(Path.GetFileName(d.xmlRef ?? ""))).ToList();
        }

        public Task<Stream> GetAsyncXml(string url) => GetStreamAsync(url);

        public Task<Stream> GetAsyncPicture(string url) => GetStreamAsync(url);

        public async Task PostAsyncUserData()
        {
            // Assembly.GetName().Version can be null, and then no version string is sent.
            await Upload(UserDataPath, new DDUserData(0, ToolName, typeof(RestService).Assembly.GetName().Version?.ToString(), HostId));
        }

        public Task PostAsyncProgrammingDataLocal(IConfiguration configuration, List<EcgProperty> properties)
        {
            // The operationType string goes out as DataVersion: "local" here, "osrtupImport"
            // below, or the caller's value in UploadProgrammingData.
            return Upload(ProgrammingDataLocalPath, CreateProgrammingData(configuration, properties, "local"));
        }

        public Task PostAsyncProgrammingData(IConfiguration configuration, List<EcgProperty> properties)
        {
            return Upload(ProgrammingDataPath, CreateProgrammingData(configuration, properties, "osrtupImport"));
        }

        public Task UploadProgrammingData(IConfiguration configuration, List<EcgProperty> UserEntriesWritableProperties, string operationType)
        {
            return Upload(ProgrammingDataPath, CreateProgrammingData(configuration, UserEntriesWritableProperties, operationType));
        }

        /// <summary>
        /// Sends an osrtup file with the destination driver's identity and reads the family variant the service makes
        /// for it.
        /// </summary>
        public async Task<IConfiguration> PostAsyncProgrammingFamilyData(MemoryStream fileStream, string gtin, string fw, string hw, string waitMessage, string errorMessage)
        {
            // gtin, fw and hw are escaped into the query, so spaces or '&' in them cannot split
            // it. errorMessage only labels the exception PostFile throws.
            var answer = await PostFile($"{FamilyDataPath}?gtin={Uri.EscapeDataString(gtin)}&fw={Uri.EscapeDataString(fw)}&hw={Uri.EscapeDataString(hw)}", fileStream, errorMessage);
            // The answer is decoded as UTF-8 and parsed by the same loader as stored descriptions.
            return new DeviceDescriptionFileLoader().Deserialize(Encoding.UTF8.GetString(answer.ToArray()));
        }

        public Task<MemoryStream> PostAsyncGenerateOsrtupFromOsrtur(MemoryStream stream, string waitMessage, string errorMessage)
        {
            return PostFile(OsrtupFromOsrturPath, stream, errorMessage);
        }

        public async Task<string> PostAsyncGenerateRptFromOsrtup(MemoryStream stream, string waitMessage, string errorMessage)
        {
            return Encoding.UTF8.GetString((await PostFile(RptFromOsrtupPath, stream, errorMessage)).ToArray());
        }

        public Task PostAsyncProgrammingResult(Nfc1Tag nfc1Tag, Nfc2Tag nfc2Tag, Nfc3Tag nfc3Tag, IConfiguration configuration, string serialNumber, string result)
        {
            // Config carries only the configuration's file name, null without a configuration; the
            // three tags go to DDProgrammingResult as given.
            var programmingResult = new DDProgrammingResult(nfc1Tag, nfc2Tag, nfc3Tag)
            {
                HostID = HostId,
                SerialNumber = serialNumber,
                Config = configuration?.FileName,
                ProgramResult = result
            };
            return Upload(ProgrammingResultPath, programmingResult);
        }

        /// <summary>
        /// Downloads the device descriptions the service offers that are not stored yet, imports them, and notes the time
        /// of this last update (LastUpdateOnlineServices).
        /// </summary>
        public async Task ImportNewConfigurations()
        {
            try
            {
                // A failure anywhere is caught below. This includes a single driver's download or
                // import. It ends the loop and skips the timestamp, while drivers imported before
                // it stay imported.
                var newDrivers = await GetAsyncNewDriversAvailable(DDInfoPath, await _configurationDataStore.LoadAllConfigurationEcgDeviceInfos(), await _configurationDataStore.LoadAllConfigurationsNames());
                foreach (var driver in newDrivers)
                {
                    // xmlRef and picRef pass through Url, so they must be paths relative to the
                    // base address.
                    var xml = await GetAsyncXml(driver.xmlRef);
                    var picture = string.IsNullOrEmpty(driver.picRef) ? null : await GetAsyncPicture(driver.picRef);
                    // Both downloads are copied into rewound MemoryStreams first, so the import
                    // gets seekable streams. Its name is the last segment of xmlRef, the form
                    // GetAsyncNewDriversAvailable compares.
                    await _importService.Value.ImportFromDDStore(Path.GetFileName(driver.xmlRef), await Buffer(xml), picture == null ? null : await Buffer(picture));
                }
                // Local time in the current culture's short date-and-time pattern ("g").
                _settings.AddOrUpdateValue("LastUpdateOnlineServices", DateTime.Now.ToString("g"));
            }
            catch (Exception ex)
            {
                Logger.Exception("RestService.ImportNewConfigurations", ex);
            }
        }

        private DDProgrammingData CreateProgrammingData(IConfiguration configuration, List<EcgProperty> properties, string operationType)
        {
            // A null configuration leaves GTIN and firmware null, and null properties leave
            // ProgrammedDataECG0 null. Names are converted to DALI names and those in
            // NotWriteProperty are dropped. Duplicates after conversion keep the first value, and
            // names in PropertyPasswordMasked send "****" instead of the value. Created is UTC in
            // round-trip ("o") format.
            return new DDProgrammingData
            {
                Hostid = HostId,
                Tool_name = ToolName,
                Created = DateTime.UtcNow.ToString("o"),
                DataVersion = operationType,
                GTINECG0 = configuration?.Gtin?.ToString(),
                FirmwareVersionECG0 = configuration?.FW_Major.ToString(),
                ProgrammedDataECG0 = properties?
                    .Select(p => new KeyValuePair<string, string>(ProgrammingNameConverter.ConvertDaliPropertyName(p.PropertyName), p.Value?.ToString()))
                    .Where(p => !ProgrammingNameConverter.NotWriteProperty.Contains(p.Key))
                    .GroupBy(p => p.Key)
                    .ToDictionary(g => g.Key, g => ProgrammingNameConverter.PropertyPasswordMasked.Contains(g.Key) ? "****" : g.First().Value)
            };
        }

        private async Task Upload(string path, object data)
        {
            // Nothing thrown inside Upload reaches the caller. A non-success status is only logged
            // with its code, and the response body is not read.
            try
            {
                var response = await PostAsync(path, data);
                if (!response.IsSuccessStatusCode)
                    Logger.Error($"RestService: {path} answered {(int)response.StatusCode}");
            }
            catch (Exception ex)
            {
                Logger.Exception("RestService: upload to " + path + " failed", ex);
            }
        }

        private async Task<MemoryStream> PostFile(string path, MemoryStream stream, string errorMessage)
        {
            // The body is the whole buffer regardless of the stream's Position, sent without a
            // content type.
            var response = await _httpClient.PostAsync(Url(path), new ByteArrayContent(stream.ToArray()));
            // Unlike Upload, a non-success status throws, with the caller's errorMessage followed
            // by the status code, e.g. "... (500)".
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException(errorMessage + $" ({(int)response.StatusCode})");
            return await Buffer(await response.Content.ReadAsStreamAsync());
        }

        private static async Task<MemoryStream> Buffer(Stream stream)
        {
            var memory = new MemoryStream();
            await stream.CopyToAsync(memory);
            // Rewound so readers start at the first byte; the source stream is not disposed here.
            memory.Position = 0;
            return memory;
        }
    }
}
