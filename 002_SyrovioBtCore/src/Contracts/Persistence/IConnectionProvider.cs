/*
 * Provides a SQLite async connection and the database path, with explicit init and close calls.
 */
using SQLite;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface IConnectionProvider
    {
        SQLiteAsyncConnection Connection { get; }

        string DbPath { get; }

        void CloseConnection();
        void InitConnection();
    }
}
