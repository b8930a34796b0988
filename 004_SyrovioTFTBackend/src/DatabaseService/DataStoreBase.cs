/*
 * Base class for SQLite stores with one table per entity type T. The constructor starts creating
 * the table, and each operation awaits that same task before it touches the connection, so calls
 * made right after construction wait for the table to exist. Every write, including delete, passes
 * the entity through CreatePersistableAdapter. Subclasses decide what counts as already stored by
 * implementing ExistsAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.TFTBackend.DatabaseService.Contracts;
using SQLite;

namespace Syrovio.TFTBackend.DatabaseService;

public abstract class DataStoreBase<T> : IDataStore<T> where T : class, new()
{
    private readonly IConnectionProvider _connectionProvider;
    /// <summary>
    /// Started once in the constructor and awaited by every operation. If table creation fails,
    /// each later await rethrows that failure.
    /// </summary>
    protected readonly Task EnsureTableCreated;

    protected SQLiteAsyncConnection Connection => _connectionProvider.Connection;

    public string DatabaseDirectory => _connectionProvider.DbDirectory;

    protected DataStoreBase(IConnectionProvider connectionProvider)
    {
        _connectionProvider = connectionProvider;

        EnsureTableCreated = Connection.CreateTableAsync<T>();
    }

    /// <summary>
    /// Returns true only when ExistsAsync reports that the entity is not stored yet.
    /// </summary>
    public virtual async Task<bool> CanSaveAsync(T entity)
    {
        await EnsureTableCreated;

        return !(await ExistsAsync(entity));
    }


    public virtual async Task<T> LoadAsync(object someKey)
    {
        await EnsureTableCreated;
        return await Connection.FindAsync<T>(someKey);
    }

    public async Task<List<T>> LoadAllAsync()
    {
        await EnsureTableCreated;

        return await Connection.Table<T>().ToListAsync();
    }



    public virtual async Task RemoveAsync(T entity)
    {
        await EnsureTableCreated;
        await Connection.DeleteAsync(CreatePersistableAdapter(entity));
    }

    public virtual async Task SaveOrUpdateAsync(T entity)
    {
        await EnsureTableCreated;
        await Connection.InsertOrReplaceAsync(CreatePersistableAdapter(entity));
    }

    public virtual async Task InsertAsync(T entity)
    {
        await EnsureTableCreated;
        await Connection.InsertAsync(CreatePersistableAdapter(entity));
    }

    public virtual async Task UpdateAsync(T entity)
    {
        await EnsureTableCreated;
        await Connection.UpdateAsync(CreatePersistableAdapter(entity));
    }


    /// <summary>
    /// Drops the table and creates it again instead of deleting rows, so the table is left empty
    /// and its schema is rebuilt from T.
    /// </summary>
    public async Task RemoveAllAsync()
    {
        await EnsureTableCreated;
        await Connection.DropTableAsync<T>();
        await Connection.CreateTableAsync<T>();
    }

    public async Task<int> CountAllAsync()
    {
        await EnsureTableCreated;
        return await Connection.Table<T>().CountAsync();
    }
    /// <summary>
    /// Subclasses can override this to convert an entity before writing. Loads and counts return T
    /// directly and do not use it.
    /// </summary>
    protected virtual T CreatePersistableAdapter(T entity)
    {
        return entity;
    }

    public abstract Task<bool> ExistsAsync(T entity);
}
