/*
 * Holds the shared SQLite async connection and the database path, with calls to open and close the
 * connection.
 */
using SQLite;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface IConnectionProvider
	{
		SQLiteAsyncConnection Connection { get; }
		string DbPath { get; }
		void CloseConnection();
		void InitConnection();
	}
}
