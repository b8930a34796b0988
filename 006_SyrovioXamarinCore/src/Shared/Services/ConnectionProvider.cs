/*
 * Holds one sqlite-net async connection to a database file in the app's personal folder. The
 * connection is opened in the constructor and reopened by InitConnection after CloseConnection.
 */
using System;
using System.IO;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using SQLite;

namespace Syrovio.Xamarin.Core.Shared.Services
{
    public class ConnectionProvider : IConnectionProvider
    {
        private const string DatabaseFileName = "syrovio.db";

        public string DbPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DatabaseFileName); }
        }

        public SQLiteAsyncConnection Connection { get; private set; }

        public ConnectionProvider()
        {
            InitConnection();
        }

        public void CloseConnection()
        {
            if (Connection != null)
            {
                Connection?.GetConnection().Dispose();
                Connection = null;
            }
            // Runs even when no connection is held, clearing pooled connections so the next
            // InitConnection opens a new one.
            SQLiteAsyncConnection.ResetPool();
        }

        public void InitConnection()
        {
            Connection = new SQLiteAsyncConnection(DbPath, true);
        }
    }
}
