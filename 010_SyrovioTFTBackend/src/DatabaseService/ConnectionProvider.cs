using System;
using System.IO;
using Syrovio.TFTBackend.DatabaseService.Contracts;
using SQLite;

namespace Syrovio.TFTBackend.DatabaseService
{
    /// <summary>
    /// The app's SQLite database file and the folder beside it where configuration files are kept. The folder is the
    /// one the SYROVIO_DATA_DIR environment setting names, or else one in the user's local application data.
    /// </summary>
    public class ConnectionProvider : IConnectionProvider
    {
        public const string DatabaseFileName = "t4tfield.db3";

        private SQLiteAsyncConnection _connection;

        public ConnectionProvider() : this(DefaultDirectory)
        {
        }

        public ConnectionProvider(string dbDirectory)
        {
            DbDirectory = dbDirectory;
        }

        public static string DefaultDirectory
        {
            get
            {
                var directory = Environment.GetEnvironmentVariable("SYROVIO_DATA_DIR");
                return string.IsNullOrEmpty(directory)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Syrovio", "T4TField")
                    : directory;
            }
        }

        public string DbDirectory { get; }

        public string DbPath => Path.Combine(DbDirectory, DatabaseFileName);

        public SQLiteAsyncConnection Connection
        {
            get
            {
                if (_connection == null)
                    InitConnection();
                return _connection;
            }
        }

        public void InitConnection()
        {
            Directory.CreateDirectory(DbDirectory);
            _connection = new SQLiteAsyncConnection(DbPath);
        }

        public void CloseConnection()
        {
            _connection?.CloseAsync().Wait();
            _connection = null;
        }
    }
}
