/*
 * Builds a backup in the form the import reads, a SHA-1 digest followed by the raw bytes of a
 * second SQLite file, and runs ImportService on it. ImportAsync fills the backup database and
 * reads it back as bytes. It then registers the phone object and the app database in the MvvmCross
 * container and starts the import. Each test waits for the first dialog the phone records and then
 * reads the app database to see whether the backed-up controller arrived.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Persistence;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Tests.Persistence;
using Xunit;

namespace Syrovio.Bt.Core.Tests.Import
{
    /// <summary>
    /// A database backup (SHA-1 of the database, then the database) opened with the app, through the import service.
    /// </summary>
    public class BackupImportTests : IDisposable
    {
        /// <summary>
        /// Two separate database files: the app database the import writes into, and the one whose
        /// bytes become the backup.
        /// </summary>
        private readonly TestConnectionProvider _appDatabase = new TestConnectionProvider();
        private readonly TestConnectionProvider _backedUpDatabase = new TestConnectionProvider();

        /// <summary>
        /// Shared core registrations happen once per process; later constructors return at once.
        /// </summary>
        public BackupImportTests() => TestServices.Register();

        public void Dispose()
        {
            // Disposing closes each connection and deletes its file.
            _appDatabase.Dispose();
            _backedUpDatabase.Dispose();
        }

        [Fact]
        public async Task BackupReplacesTheDatabaseOfTheConfigurationApp()
        {
            // A random Id lets the assertion below tell the backed-up row from anything else.
            var backedUp = new ControllerInfo { Id = Guid.NewGuid(), Name = "Backed up" };
            var phone = await ImportAsync(AppType.Config, backedUp, checksumOk: true);

            // The import is not awaited, so the test waits up to ten seconds for the first alert;
            // the confirmation list shows exactly one question was asked.
            Assert.Equal(AppResources.DataBaseImportSuccessful, await phone.Alerted.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { AppResources.ImportDatabaseMessage }, phone.Confirmations);
            // A fresh store over the app database reads what the import left on disk.
            var controllers = await new KnownControllersDataStore(_appDatabase).LoadAllAsync();
            Assert.Equal(new[] { backedUp.Id }, controllers.Select(c => c.Id));
        }

        [Fact]
        public async Task ControlAppLeavesTheDatabaseAsItIs()
        {
            var phone = await ImportAsync(AppType.Control, new ControllerInfo { Id = Guid.NewGuid(), Name = "Backed up" }, checksumOk: true);

            // The Control flavour gets a refusal alert, is asked nothing, and its database stays
            // empty.
            Assert.Equal(AppResources.ImportOnlyInConfigApp, await phone.Alerted.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Empty(phone.Confirmations);
            Assert.Empty(await new KnownControllersDataStore(_appDatabase).LoadAllAsync());
        }

        [Fact]
        public async Task BackupThatFailsItsChecksumIsNotImported()
        {
            var phone = await ImportAsync(AppType.Config, new ControllerInfo { Id = Guid.NewGuid(), Name = "Backed up" }, checksumOk: false);

            // not plain: the app asks for the backup's password (cancelled here) before any alert
            var answer = await Task.WhenAny(phone.Prompted, phone.Alerted).WaitAsync(TimeSpan.FromSeconds(10));
            // Assert.Same checks that the prompt task, not the alert, finished first.
            Assert.Same(phone.Prompted, answer);
            Assert.Equal(AppResources.DatabasePassword, await phone.Prompted);
            // The prompt is answered with cancel, so nothing reaches the app database.
            Assert.Empty(await new KnownControllersDataStore(_appDatabase).LoadAllAsync());
        }

        private async Task<PhoneServices> ImportAsync(AppType appType, ControllerInfo backedUpController, bool checksumOk)
        {
            var knownControllers = new KnownControllersDataStore(_appDatabase);
            await knownControllers.LoadAllAsync();
            await new KnownControllersDataStore(_backedUpDatabase).SaveOrUpdateAsync(backedUpController);
            // Closing the connection before reading makes the bytes the database as the store
            // wrote it.
            _backedUpDatabase.CloseConnection();
            var database = File.ReadAllBytes(_backedUpDatabase.DbPath);

            var phone = new PhoneServices(appType);
            // The digest covers the whole file and is 20 bytes long; the stream below is digest
            // then data.
            var checksum = phone.ComputeSha1(database);
            if (!checksumOk)
            {
                // Inverting the first digest byte, for example 0x3A to 0xC5, makes the stored
                // checksum differ from the data's.
                checksum[0] ^= 0xFF;
            }

            // The import resolves these from the MvvmCross container, so they must be registered
            // before the call.
            Mvx.IoCProvider.RegisterSingleton<IAppInfo>(phone);
            Mvx.IoCProvider.RegisterSingleton<IMvxFileStoreAsync>(phone);
            Mvx.IoCProvider.RegisterSingleton<IConnectionProvider>(_appDatabase);

            var importService = new ImportService(phone, phone, phone, knownControllers);
            // Not awaited; the outcome is read through the phone's alert and prompt tasks.
            importService.ImportSyrovioBtDataBase(new MemoryStream(checksum.Concat(database).ToArray()));
            return phone;
        }
    }
}
