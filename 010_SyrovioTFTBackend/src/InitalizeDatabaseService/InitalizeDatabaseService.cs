/*
 * Reads the stored schema version, makes sure both tables exist, then stores DatabaseVersion if
 * the stored one differs.
 */
using System.Threading.Tasks;
using Syrovio.TFTBackend.DatabaseService.Contracts;
using Syrovio.TFTBackend.InitalizeDatabaseService.Contracts;
using Syrovio.TFTBackend.PasswordService.Contracts;
using Syrovio.TFTBackend.PersistenceService;

namespace Syrovio.TFTBackend.InitalizeDatabaseService
{
    /// <summary>
    /// Brings the database to the schema this version uses: creates the tables of the catalogue (EcgDeviceInfo) and
    /// of the service passwords (PasswordEntry), and records the schema version.
    /// </summary>
    public class InitalizeDatabaseService : IInitalizeDatabaseService
    {
        public const int DatabaseVersion = 1;

        private readonly IConnectionProvider _connectionProvider;
        private readonly IDatabaseVersionDataStore _databaseVersionDataStore;

        public InitalizeDatabaseService(IConnectionProvider connectionProvider, IDatabaseVersionDataStore databaseVersionDataStore)
        {
            _connectionProvider = connectionProvider;
            _databaseVersionDataStore = databaseVersionDataStore;
        }

        public async Task Initialize()
        {
            // The version is read before the tables are created, so the log shows the state found
            // at start.
            var version = await _databaseVersionDataStore.GetVersion();
            Logger.Trace($"InitalizeDatabaseService: database version {version}, app version {DatabaseVersion}");

            // sqlite-net's CreateTableAsync creates a missing table and adds missing columns to an
            // existing one, so running it at every start keeps existing rows.
            await _connectionProvider.Connection.CreateTableAsync<EcgDeviceInfo>();
            await _connectionProvider.Connection.CreateTableAsync<PasswordEntry>();

            // The version is written only after both tables, so a failure while creating them
            // leaves the old version stored. Any difference, higher or lower, is overwritten.
            if (version != DatabaseVersion)
                await _databaseVersionDataStore.SetVersion(DatabaseVersion);
        }
    }
}
