/*
 * Makes sure the local SQLite database has a migrations history table before the app uses it. If
 * the database file exists but the table is missing, the file counts as obsolete: the connection
 * is closed, the file deleted and the connection reopened on an empty database. When the file was
 * missing or was just rebuilt, the history table is then created, so the next start sees the file
 * as current.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugins.File;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using SQLite;

namespace Syrovio.Xamarin.Core
{
    public class DatabaseMigrator
    {
        /// <summary>
        /// Its presence marks the database as current; the existence check and the create statement
        /// both use it, so they always agree.
        /// </summary>
        private const string MigrationsHistoryTableName = "__EFMigrationsHistory";
        private readonly IConnectionProvider _connectionProvider;
        private readonly IMvxFileStore _fileStore;

        public DatabaseMigrator(IConnectionProvider connectionProvider, IMvxFileStore fileStore)
        {
            if (connectionProvider == null)
            {
                throw new ArgumentNullException(nameof(connectionProvider));
            }

            if (fileStore == null)
            {
                throw new ArgumentNullException(nameof(fileStore));
            }

            _connectionProvider = connectionProvider;
            _fileStore = fileStore;
        }

        public async Task DropObsoleteDatabaseIfNecessaryAsync()
        {
            var doesDbFileExist = _fileStore.Exists(_connectionProvider.DbPath);
            // Short-circuits, so with no file the table query never runs.
            var doesDbFileNeedToBeRecreated = doesDbFileExist && !await DoesMigrationsHistoryTableExistAsync(_connectionProvider.Connection).ConfigureAwait(false);

            if (doesDbFileNeedToBeRecreated)
            {
                ReCreateDatabase();
            }

            // Covers both a fresh install and a rebuilt file; an existing file that already has
            // the table is left as it is.
            if (!doesDbFileExist || doesDbFileNeedToBeRecreated)
            {
                await CreateMigrationsHistoryTableAsync(_connectionProvider.Connection).ConfigureAwait(false);
            }
        }

        public void ReCreateDatabase()
        {
            if (!_fileStore.Exists(_connectionProvider.DbPath))
            {
                return;
            }

            // The connection is closed before the delete and reopened after it, so the provider
            // never holds a handle on the removed file.
            _connectionProvider.CloseConnection();
            _fileStore.DeleteFile(_connectionProvider.DbPath);
            _connectionProvider.InitConnection();
        }

        private static async Task<bool> DoesMigrationsHistoryTableExistAsync(SQLiteAsyncConnection connection)
        {
            var scalarRes = await connection.ExecuteScalarAsync<int>($"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='{MigrationsHistoryTableName}' COLLATE NOCASE;")
                .ConfigureAwait(false);

            // COUNT gives 0 or 1 here, so nonzero means found; the name match ignores case.
            var doesTableExist = Convert.ToBoolean(scalarRes);
            return doesTableExist;
        }

        private static Task CreateMigrationsHistoryTableAsync(SQLiteAsyncConnection connection)
        {
            return connection.ExecuteAsync($"CREATE TABLE IF NOT EXISTS '{MigrationsHistoryTableName}' ('MigrationId' TEXT NOT NULL CONSTRAINT 'PK_{MigrationsHistoryTableName}' PRIMARY KEY, 'ProductVersion' TEXT NOT NULL);");
        }
    }
}
