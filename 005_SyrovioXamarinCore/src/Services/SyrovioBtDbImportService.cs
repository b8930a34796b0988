/*
 * Restores a backup by replacing the live database file with the backup bytes, then reopening the
 * connection and making sure the tables exist.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using MvvmCross.Plugins.File;

namespace Syrovio.Xamarin.Core.Services
{
    public class SyrovioBtDbImportService : DbBackupImportServiceBase
    {
        private readonly IConnectionProvider _connectionProvider;
        private readonly IMvxFileStoreAsync _fileStore;

        public SyrovioBtDbImportService(IMvxFileStoreAsync fileStore, IConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
            _fileStore = fileStore;
        }

        public override async Task ImportDataFromDbBackupAsync(byte[] dbBackupContent)
        {
            // The connection is closed before the write so the file it has open is not overwritten
            // underneath it; InitConnection afterwards opens the new file.
            _connectionProvider.CloseConnection();
            await _fileStore.WriteFileAsync(_connectionProvider.DbPath, dbBackupContent);
            _connectionProvider.InitConnection();
            await EnsureTablesAreCreatedAsync(_connectionProvider.Connection);
        }
    }
}
