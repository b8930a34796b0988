using System.Threading.Tasks;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Models.App;
using SQLite;


namespace Syrovio.Xamarin.Core.Services
{
    public abstract class DbBackupImportServiceBase
    {
        /// <summary>
        /// Imports a Sqlite database backup content and replaces the currently used application database.
        /// </summary>
        /// <param name="dbBackupContent">The database backup content as a byte array.</param>
        /// <returns>The task.</returns>
        public abstract Task ImportDataFromDbBackupAsync(byte[] dbBackupContent);

        /// <summary>
        /// Deletes the currently used database and creates a new one with the database migrator.
        /// </summary>
        protected void ReCreateDatabase()
        {
            var databaseMigrator = Mvx.IocConstruct<DatabaseMigrator>();
            databaseMigrator.ReCreateDatabase();
        }

        protected async Task EnsureTablesAreCreatedAsync(SQLiteAsyncConnection connection)
        {
            // ControllerConfigurationCache
            await connection.CreateTableAsync<ControllerInfo>();

            // ControllerConfiguration
            await connection.CreateTableAsync<Configuration>();

            // Commissioning
            await connection.CreateTableAsync<Commissioning>();

            // CurrentCommissioning
            await connection.CreateTableAsync<CurrentCommissioning>();

            // Project
            await connection.CreateTableAsync<Project>();
        }
    }
}
