/*
 * Generic SQLite store for one entity type. The constructor starts creating the table and keeps
 * that task, and nearly every operation awaits it first, so calls made right after construction
 * wait for the table. Writes pass through CreatePersistableAdapter, so subclasses can substitute
 * another object for the row. Subclasses must define ExistsAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

namespace Syrovio.Xamarin.Core.Persistence
{
    public abstract class DataStoreBase<T> : IDataStore<T> where T : class, new()
    {
        private readonly IConnectionProvider _connectionProvider;

        /// <summary>
        /// A Task completes once, so later awaits return at once; a failed creation rethrows on
        /// every await.
        /// </summary>
        protected readonly Task EnsureTableCreated;

        /// <summary>
        /// The connection is read from the provider on each access and is not cached here.
        /// </summary>
        protected SQLiteAsyncConnection Connection => _connectionProvider.Connection;

        protected DataStoreBase(IConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
            EnsureTableCreated = Connection.CreateTableAsync<T>();
        }
     
        /// <summary>
        /// An entity can be saved only when ExistsAsync reports it absent.
        /// </summary>
        public virtual async Task<bool> CanSaveAsync(T entity)
        {
            await EnsureTableCreated;
            return !await ExistsAsync(entity);
        }

        public abstract Task<bool> ExistsAsync(T entity);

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
            // Replaces any row with the same primary key, otherwise inserts.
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
        /// Empties the table by dropping and recreating it rather than deleting rows one by one.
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
        /// By default the entity itself is written.
        /// </summary>
        protected virtual T CreatePersistableAdapter(T entity)
        {
            return entity;
        }
    }
}
