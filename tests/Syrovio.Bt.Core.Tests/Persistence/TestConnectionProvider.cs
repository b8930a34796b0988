/*
 * Gives each instance its own SQLite file under the temp folder, opened at construction and
 * deleted on dispose.
 */
using System;
using System.IO;
using SQLite;
using Syrovio.Bt.Core.Contracts.Persistence;

namespace Syrovio.Bt.Core.Tests.Persistence
{
    /// <summary>A database file of its own for each test.</summary>
    internal sealed class TestConnectionProvider : IConnectionProvider, IDisposable
    {
        public TestConnectionProvider()
        {
            // A new Guid in the name keeps tests and classes from sharing a file.
            DbPath = Path.Combine(Path.GetTempPath(), "bt-core-tests-" + Guid.NewGuid() + ".db3");
            InitConnection();
        }

        public SQLiteAsyncConnection Connection { get; private set; }

        public string DbPath { get; }

        public void CloseConnection()
        {
            // Waits for the close and clears Connection; the null check makes a second call
            // harmless.
            Connection?.CloseAsync().Wait();
            Connection = null;
        }

        public void InitConnection()
        {
            // Also callable after CloseConnection to reopen the same path.
            Connection = new SQLiteAsyncConnection(DbPath);
        }

        public void Dispose()
        {
            CloseConnection();
            // The connection is closed first so the file is released before it is deleted.
            File.Delete(DbPath);
        }
    }
}
