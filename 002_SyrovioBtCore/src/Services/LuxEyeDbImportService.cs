/*
 * Restores app data from a LuxEye database backup by writing the bytes to a temporary SQLite file
 * next to the app database, reading five tables from that file, recreating the app database and
 * inserting the rows.
 */
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models.App;
using System.IO;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Services
{
    public class LuxEyeDbImportService : DbBackupImportServiceBase
    {
        private readonly IConnectionProvider _connectionProvider;
        private readonly IMvxFileStoreAsync _fileStore;

        public LuxEyeDbImportService(IMvxFileStoreAsync fileStore, IConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
            _fileStore = fileStore;
        }

        /// <summary>
        /// All five tables are read before the app database is recreated, so a backup that fails to
        /// open or query throws while the existing data is still untouched. The finally block
        /// deletes the temporary file whether the import succeeds or fails.
        /// </summary>
        public override async Task ImportDataFromDbBackupAsync(byte[] dbBackupContent)
        {
            var tempDbPath = _connectionProvider.DbPath + ".tempdb";
            await _fileStore.WriteFileAsync(tempDbPath, dbBackupContent);

            SQLite.SQLiteAsyncConnection srcDatabase = null;
            try
            {
                srcDatabase = new SQLite.SQLiteAsyncConnection(tempDbPath, SQLite.SQLiteOpenFlags.ReadOnly);

                // The backup's DeviceInfo table is read into ControllerInfo rows.
                var controllerInfoList = await srcDatabase.QueryAsync<ControllerInfo>("SELECT * FROM DeviceInfo");
                var configurationList = await srcDatabase.QueryAsync<Configuration>("SELECT * FROM Configuration");
                var projectList = await srcDatabase.QueryAsync<Project>("SELECT * FROM Project");
                var commissioningList = await srcDatabase.QueryAsync<Commissioning>("SELECT * FROM Commissioning");
                var currentCommissioningList = await srcDatabase.QueryAsync<CurrentCommissioning>("SELECT * FROM CurrentCommissioning");

                await ReCreateSyrovioBtDatabase();

                var destDatabase = _connectionProvider.Connection;

                await destDatabase.InsertAllAsync(projectList);
                await destDatabase.InsertAllAsync(configurationList);
                await destDatabase.InsertAllAsync(controllerInfoList);
                await destDatabase.InsertAllAsync(commissioningList);
                await destDatabase.InsertAllAsync(currentCommissioningList);
            }
            finally
            {
                if (srcDatabase != null)
                    await srcDatabase.CloseAsync();
                File.Delete(tempDbPath);
            }
        }

        /// <summary>
        /// Recreates the database through the base class, then creates the tables on the new
        /// connection before any rows are inserted.
        /// </summary>
        private async Task ReCreateSyrovioBtDatabase()
        {
            ReCreateDatabase();
            var connection = _connectionProvider.Connection;
            await EnsureTablesAreCreatedAsync(connection);
        }
    }
}
