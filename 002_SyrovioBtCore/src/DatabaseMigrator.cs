/*
 * Deletes and reopens a SQLite database file that lacks the `__EFMigrationsHistory` table, then
 * makes sure that table exists. It checks the file through the file store, runs SQL on the
 * provider's async connection, and recreates the file by closing, deleting and re-initialising the
 * provider's connection.
 */
namespace Syrovio.Bt.Core
{
    using System;
    using System.Threading.Tasks;
    using Contracts.Persistence;
    using MvvmCross.Plugin.File;
    using SQLite;

    public class DatabaseMigrator
    {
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

            this._connectionProvider = connectionProvider;
            this._fileStore = fileStore;
        }

        /// <summary>
        /// Three cases: the file exists with the table and nothing happens; the file exists without
        /// the table, so it is recreated and the table is created; there is no file, so only the
        /// table is created. The &amp;&amp; means the table query runs only when the file exists.
        /// Errors are written to the console and rethrown with `throw;`, which keeps the original
        /// stack trace.
        /// </summary>
        public async Task DropObsoleteDatabaseIfNecessaryAsync()
        {
            try
            {
                var doesDbFileExist = this._fileStore.Exists(this._connectionProvider.DbPath);
                var needsReCreation = doesDbFileExist &&
                                      !await DoesMigrationsHistoryTableExistAsync(this._connectionProvider.Connection).ConfigureAwait(false);

                if (needsReCreation)
                {
                    this.ReCreateDatabase();
                }

                if (!doesDbFileExist || needsReCreation)
                {
                    // `Connection` is read again here, so after a recreation this uses the
                    // connection that `InitConnection` opened, not the closed one.
                    await CreateMigrationsHistoryTableAsync(this._connectionProvider.Connection).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Does nothing when there is no file. The connection is closed before the delete and
        /// re-initialised after it, so the provider's `Connection` can be used again when this
        /// returns.
        /// </summary>
        public void ReCreateDatabase()
        {
            if (!this._fileStore.Exists(this._connectionProvider.DbPath))
            {
                return;
            }

            this._connectionProvider.CloseConnection();
            this._fileStore.DeleteFile(this._connectionProvider.DbPath);
            this._connectionProvider.InitConnection();
        }

        private static async Task<bool> DoesMigrationsHistoryTableExistAsync(SQLiteAsyncConnection connection)
        {
            // The query counts `sqlite_master` entries of type table with this name, ignoring
            // case; `Convert.ToBoolean` turns a count of 0 into false and any other count into
            // true.
            return Convert.ToBoolean(
                await connection.ExecuteScalarAsync<int>($@"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='{MigrationsHistoryTableName}' COLLATE NOCASE;")
                    .ConfigureAwait(false));
        }

        private static Task CreateMigrationsHistoryTableAsync(SQLiteAsyncConnection connection)
        {
            // `IF NOT EXISTS` makes this a no-op when the table is already there. The table has
            // two non-null text columns, with `MigrationId` as the primary key.
            return connection.ExecuteAsync($@"CREATE TABLE IF NOT EXISTS '{MigrationsHistoryTableName}' ('MigrationId' TEXT NOT NULL CONSTRAINT 'PK___EFMigrationsHistory' PRIMARY KEY, 'ProductVersion' TEXT NOT NULL);");
         }

        private const string MigrationsHistoryTableName = "__EFMigrationsHistory";
        private readonly IConnectionProvider _connectionProvider;
        private readonly IMvxFileStore _fileStore;
    }
}
