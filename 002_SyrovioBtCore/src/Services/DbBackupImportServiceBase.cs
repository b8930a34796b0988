/*
 * Base for services that import a database backup given as raw bytes. Subclasses implement the
 * import and can use the helpers to rebuild the database and to make sure the app's tables exist.
 */
using System.Threading.Tasks;
using MvvmCross;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Models.App;
using SQLite;

namespace Syrovio.Bt.Core.Services
{
    public abstract class DbBackupImportServiceBase
    {
        public abstract Task ImportDataFromDbBackupAsync(byte[] dbBackupContent);

        /// <summary>
        /// DatabaseMigrator is built through the MvvmCross IoC provider, so its constructor
        /// dependencies are filled from the container.
        /// </summary>
        protected void ReCreateDatabase()
        {
            var databaseMigrator = Mvx.IoCProvider.IoCConstruct<DatabaseMigrator>();

            databaseMigrator.ReCreateDatabase();
        }

        /// <summary>
        /// sqlite-net creates each table only if it is missing, so calling this on an existing
        /// database keeps its rows.
        /// </summary>
        protected async Task EnsureTablesAreCreatedAsync(SQLiteAsyncConnection connection)
        {
            await connection.CreateTableAsync<ControllerInfo>();
            await connection.CreateTableAsync<Configuration>();
            await connection.CreateTableAsync<Commissioning>();
            await connection.CreateTableAsync<CurrentCommissioning>();
            await connection.CreateTableAsync<Project>();
        }
    }
}
