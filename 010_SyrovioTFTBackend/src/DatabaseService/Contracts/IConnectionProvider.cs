/*
 * Exposes one sqlite-net async connection with its database path and directory; explicit calls
 * open and close it.
 */
using SQLite;

namespace Syrovio.TFTBackend.DatabaseService.Contracts
{
    public interface IConnectionProvider
    {
        SQLiteAsyncConnection Connection { get; }
        string DbPath { get; }
        string DbDirectory { get; }

        void CloseConnection();
        void InitConnection();
    }
}
