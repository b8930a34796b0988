/*
 * Restores the app database by replacing its file with the backup bytes unchanged.
 */
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts.Persistence;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Services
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

        /// <summary>
        /// The connection is closed before the write so the file is not held open while it is
        /// overwritten; the connection is then reopened and table setup runs on it before further
        /// use.
        /// </summary>
        public override async Task ImportDataFromDbBackupAsync(byte[] dbBackupContent)
        {
            _connectionProvider.CloseConnection();
            await _fileStore.WriteFileAsync(_connectionProvider.DbPath, dbBackupContent);
            _connectionProvider.InitConnection();
            await EnsureTablesAreCreatedAsync(_connectionProvider.Connection);
        }
    }
}
