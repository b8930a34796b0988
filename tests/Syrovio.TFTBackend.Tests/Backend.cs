/*
 * Joins the backend services for tests over a fresh temporary folder holding the settings file and
 * the database. The messenger and configuration service are registered as IoC singletons, so code
 * that resolves them gets these instances. Store imports description XML through the persistence
 * service. Programming registers the given reader and builds a programming service over the same
 * store, settings and configuration.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Plugin.Settings;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.DatabaseService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.PersistenceService;

namespace Syrovio.TFTBackend.Tests
{
    /// <summary>
    /// The backend services joined as the app joins them, over a database and settings in a fresh temporary folder.
    /// </summary>
    internal class Backend : IDisposable
    {
        public Backend()
        {
            Folder = Path.Combine(Path.GetTempPath(), "tftbackend-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The variable is process-wide, so the most recently constructed Backend decides where
            // imports go.
            Environment.SetEnvironmentVariable("SYROVIO_DATA_DIR", Folder); // where the import service keeps the files imported
            Settings = new JsonFileSettings(Path.Combine(Folder, "settings.json"));
            Messenger = new MvxMessengerHub();
            ConnectionProvider = new ConnectionProvider(Folder);
            ConfigurationDataStore = new ConfigurationDataStore(ConnectionProvider);
            Persistence = new PersistenceService.PersistenceService(ConfigurationDataStore);
            Configuration = new ConfigurationService.ConfigurationService(Messenger);
            // Each new Backend replaces these registrations, so resolved services follow the
            // latest instance.
            Mvx.IoCProvider.RegisterSingleton<IMvxMessenger>(Messenger);
            Mvx.IoCProvider.RegisterSingleton<IConfigurationService>(Configuration);
        }

        public string Folder { get; }
        public JsonFileSettings Settings { get; }
        public MvxMessengerHub Messenger { get; }
        public ConnectionProvider ConnectionProvider { get; }
        public ConfigurationDataStore ConfigurationDataStore { get; }
        public PersistenceService.PersistenceService Persistence { get; }
        public ConfigurationService.ConfigurationService Configuration { get; }

        public void Store(string fileName, string xml)
        {
            // Wait blocks until the import is finished, so later selects in a test find the stored
            // device.
            Persistence.ImportConfiguration(fileName, new MemoryStream(Encoding.UTF8.GetBytes(xml)), null).Wait();
        }

        public ProgrammingService.ProgrammingService Programming(IExtNfcReader tag, HttpClient onlineService = null)
        {
            // The reader is both registered and passed in, so resolved lookups and the service see
            // the same tag.
            Mvx.IoCProvider.RegisterSingleton<IExtNfcReader>(tag);
            var crypto = new CryptographyService.CryptographyService();
            // When onlineService is null, it is passed on as null.
            var rest = new RestService.RestService(Settings, ConfigurationDataStore, null, onlineService);
            var service = new ProgrammingService.ProgrammingService(Messenger, tag, rest, Settings, Configuration, ConfigurationDataStore, Persistence, null, crypto);
            service.ProgressChange += (s, e) => { };
            return service;
        }

        public void Dispose()
        {
            // The connection is closed first because its database lives in Folder, which is
            // deleted next.
            ConnectionProvider.CloseConnection();
            Directory.Delete(Folder, true);
        }
    }
}
