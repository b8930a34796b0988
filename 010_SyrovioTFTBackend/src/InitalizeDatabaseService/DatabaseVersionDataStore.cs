using System;
using System.Threading.Tasks;
using Syrovio.TFTBackend.DatabaseService;
using Syrovio.TFTBackend.DatabaseService.Contracts;
using SQLite;

namespace Syrovio.TFTBackend.InitalizeDatabaseService
{
	/// <summary>
	/// Data store implementation for database version settings.
	/// </summary>
	public class DatabaseVersionDataStore : DataStoreBase<DatabaseVersion>, IDatabaseVersionDataStore
	{
		private readonly DatabaseVersion _data = new DatabaseVersion
		{
			Id = 1
		};

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseVersionDataStore"/> class.
		/// </summary>
		/// <param name="connectionProvider">The connection provider.</param>
		public DatabaseVersionDataStore(IConnectionProvider connectionProvider) : base(connectionProvider)
		{
		}

		/// <summary>
		/// Determines whether this object or if a version exists in the database.
		/// </summary>
		/// <param name="entity">The entity.</param>
		public override async Task<bool> ExistsAsync(DatabaseVersion entity)
		{
			return await LoadAsync(entity.Id) != null;
		}

		/// <summary>
		/// Gets the version.
		/// </summary>
		public async Task<int> GetVersion()
		{
			try
			{
				var data = await Connection.GetAsync<DatabaseVersion>(_data.Id);
				return data?.Version ?? -1;
			}
			catch (Exception e)
			{
				Logger.Exception("DatabaseVersionDataStore.GetVersion", e);
				return -1;
			}
		}

		/// <summary>
		/// Sets the version.
		/// </summary>
		/// <param name="version">The version to set.</param>
		public async Task SetVersion(int version)
		{
			try
			{
				_data.Version = version;
				await SaveOrUpdateAsync(_data);
			}
			catch (Exception e)
			{
				Logger.Exception("DatabaseVersionDataStore.SetVersion", e);
			}
		}
	}

	/// <summary>
	/// This class represents database version in database.
	/// </summary>
	public class DatabaseVersion 
	{
		[PrimaryKey]
		public int Id { get; set; } 

		public int Version { get; set; }
	}
}
