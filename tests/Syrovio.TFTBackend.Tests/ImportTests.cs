/*
 * Tests importing device descriptions. A zipped configuration file given to the import service is
 * unpacked into its description and picture, stored, kept whole on disk and announced once. Input
 * that is not an archive is refused. The REST client downloads the descriptions the online service
 * lists and records when it last ran. The services are built over the Backend fixture's
 * persistence, messenger and settings, and HTTP is answered in memory by OnlineService.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using Syrovio.TFTBackend.ImportService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using Xunit;

namespace Syrovio.TFTBackend.Tests
{
    public class ImportTests
    {
        [Fact]
        public void AConfigurationFileIsUnpackedAndStoredAndKept()
        {
            using var backend = new Backend();
            var published = 0;
            // Counts the import-finished messages, so the test can check that one import announces
            // itself exactly once.
            var token = backend.Messenger.Subscribe<OsrtupImportFinished>(m => published++);
            var import = new ImportService.ImportService(new CompressionService.CompressionService(), new CryptographyService.CryptographyService(), backend.Persistence, backend.Messenger);
            var xml = DeviceDescriptions.Xml(2, 1, DeviceDescriptions.Value("SD-1:SDLevel", 0, 1, 1, dflt: 40));
            var picture = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };

            // The archive holds the XML description and the picture as separate entries. Both come
            // back from persistence below, as the stored XML and the stored picture.
            var file = Zip(("driver.xml", Encoding.UTF8.GetBytes(xml)), ("driver.png", picture));

            Assert.True(import.Import("driver.osrtup", file).Result);

            var stored = backend.Persistence.SelectGetAvailableOstrupConfigurations().Result.Single();
            Assert.Equal("driver.osrtup", stored.FileName);
            Assert.Equal("TD 35/220-240/700", stored.BasicCode);
            var tuple = backend.Persistence.GetDeviceConfiguration(stored);
            Assert.Equal(xml, tuple.Xml);
            Assert.Equal(picture, tuple.ThePicture);
            Assert.Equal(file.ToArray(), File.ReadAllBytes(Path.Combine(backend.Folder, "driver.osrtup"))); // kept whole: the app reads its report
            Assert.Equal(1, published);
        }

        [Fact]
        public void AFileThatIsNoArchiveIsNotImported()
        {
            using var backend = new Backend();
            var import = new ImportService.ImportService(new CompressionService.CompressionService(), new CryptographyService.CryptographyService(), backend.Persistence, backend.Messenger);

            // This is raw XML with no zip framing. Import reports false instead of throwing, and
            // nothing reaches persistence.
            Assert.False(import.Import("driver.osrtup", new MemoryStream(Encoding.UTF8.GetBytes("<ECGDescription/>"))).Result);
            Assert.Empty(backend.Persistence.SelectGetAvailableOstrupConfigurations().Result);
        }

        [Fact]
        public void TheOnlineImportStoresTheServicesNewDescriptionAndNotesTheTimeOnceItHasRun()
        {
            using var backend = new Backend();
            var import = new ImportService.ImportService(new CompressionService.CompressionService(), new CryptographyService.CryptographyService(), backend.Persistence, backend.Messenger);
            // The service lists one description by its path under the info path and serves that
            // description at that path, so a run with an address finds exactly one file to import.
            var service = new OnlineService((RestService.RestService.DDInfoPath, "[{\"xmlRef\": \"dd/driver.xml\", \"scopeField\": true}]"),
                ("dd/driver.xml", DeviceDescriptions.Xml(2, 1, DeviceDescriptions.Value("SD-1:SDLevel", 0, 1, 1))));
            // The import service is handed over lazily. The HttpClient sends every request to the
            // in-memory service instead of the network.
            var rest = new RestService.RestService(backend.Settings, backend.ConfigurationDataStore, new Lazy<IImportService>(() => import), new HttpClient(service));

            // no address of the service: the import fails and no update is noted
            rest.ImportNewConfigurations().Wait();
            Assert.Equal("", backend.Settings.GetValueOrDefault("LastUpdateOnlineServices", ""));

            // Once the service's address is set, the same call downloads the listed description
            // and stores it under "driver.xml", without the "dd/" prefix. It also notes a
            // non-empty update time.
            backend.Settings.AddOrUpdateValue(RestService.RestService.RestServiceUrlKey, OnlineService.Url);
            rest.ImportNewConfigurations().Wait();

            Assert.Equal("driver.xml", backend.ConfigurationDataStore.LoadAllConfigurationsNames().Result.Single());
            Assert.NotEqual("", backend.Settings.GetValueOrDefault("LastUpdateOnlineServices", ""));
        }

        /// <summary>
        /// Builds a zip archive in memory from name and content pairs and returns it rewound to its
        /// start.
        /// </summary>
        private static MemoryStream Zip(params (string Name, byte[] Content)[] entries)
        {
            var stream = new MemoryStream();
            // leaveOpen is true so that disposing the archive, which writes its central directory,
            // leaves the memory stream usable. The stream is returned only after this block ends;
            // otherwise the archive would be incomplete.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var entry in entries)
                {
                    using var entryStream = archive.CreateEntry(entry.Name).Open();
                    entryStream.Write(entry.Content);
                }
            }
            // Writing left the position at the end of the stream; without rewinding, the import
            // would read nothing.
            stream.Position = 0;
            return stream;
        }
    }
}
