/*
 * Owns a single SQLite async connection to a database file in the personal folder. The connection
 * is opened in the constructor. CloseConnection disposes it and resets the connection pool, so a
 * later InitConnection opens a fresh connection.
 */
using System;
using System.IO;
using Syrovio.Bt.Core.Contracts.Persistence;
using SQLite;

namespace Syrovio.Bt.Core.Shared.Services
{
    public class ConnectionProvider : IConnectionProvider
    {
        private const string DatabaseFileName = "syrovio.db";

        public string DbPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DatabaseFileName);

        public ConnectionProvider()
        {
            InitConnection();
        }

        public SQLiteAsyncConnection Connection { get; private set; }

        public void CloseConnection()
        {
            if (Connection != null)
            {
                Connection?.GetConnection().Dispose();
                Connection = null;
            }
            // The pool reset runs even when no connection was open.
            SQLite.SQLiteAsyncConnection.ResetPool();
        }

        public void InitConnection()
        {
            Connection = new SQLiteAsyncConnection(DbPath, true);
        }
    }
}
