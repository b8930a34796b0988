/*
 * Imports a backup by writing its bytes to a temporary SQLite file beside the live database. It
 * then reads five tables from that file read-only, recreates the live database through the base
 * class, and inserts the rows into it. The temporary connection is closed and the file deleted
 * whether the import succeeds or throws.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Models.App;
using MvvmCross.Plugins.File;
using SQLite;

namespace Syrovio.Xamarin.Core.Services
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

        public override async Task ImportDataFromDbBackupAsync(byte[] dbBackupContent)
        {
            // The temporary path is the live path plus a suffix, so "app.db" becomes
            // "app.db.tempdb".
            var tempDbPath = _connectionProvider.DbPath + ".tempdb";
            await _fileStore.WriteFileAsync(tempDbPath, dbBackupContent);
            SQLiteAsyncConnection srcDatabase = null;
            try
            {
                srcDatabase = new SQLiteAsyncConnection(tempDbPath, SQLiteOpenFlags.ReadOnly, true);
                // The source table is DeviceInfo, but its rows are read as ControllerInfo.
                var controllerInfoList = await srcDatabase.QueryAsync<ControllerInfo>("SELECT * FROM DeviceInfo");
                var configurationList = await srcDatabase.QueryAsync<Configuration>("SELECT * FROM Configuration");
                var projectList = await srcDatabase.QueryAsync<Project>("SELECT * FROM Project");
                var commissioningList = await srcDatabase.QueryAsync<Commissioning>("SELECT * FROM Commissioning");
                var currentCommissioningList = await srcDatabase.QueryAsync<CurrentCommissioning>("SELECT * FROM CurrentCommissioning");

                // All rows are read into memory before the live database is recreated, so a failed
                // read throws while the current data is still intact.
                await ReCreateSyrovioBtDatabase();

                var destDatabase = _connectionProvider.Connection;
                // Rows are inserted in a fixed order: projects, configurations, controllers,
                // commissionings, then current commissionings.
                await destDatabase.InsertAllAsync(projectList);
                await destDatabase.InsertAllAsync(configurationList);
                await destDatabase.InsertAllAsync(controllerInfoList);
                await destDatabase.InsertAllAsync(commissioningList);
                await destDatabase.InsertAllAsync(currentCommissioningList);
            }
            finally
            {
                if (srcDatabase != null)
                {
                    await srcDatabase.CloseAsync();
                }
                // The delete runs after the connection is closed, and also runs when the
                // connection was never opened.
                File.Delete(tempDbPath);
            }
        }

        /// <summary>
        /// Connection is read only after ReCreateDatabase, so the tables are created on whatever
        /// connection the provider holds once the database has been recreated.
        /// </summary>
        private async Task ReCreateSyrovioBtDatabase()
        {
            ReCreateDatabase();
            var database = _connectionProvider.Connection;
            await EnsureTablesAreCreatedAsync(database);
        }
    }
}
