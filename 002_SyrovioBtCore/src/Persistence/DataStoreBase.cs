/*
 * Shared SQLite store for one entity type. The constructor starts creating the table and keeps
 * that task, and every operation that awaits it runs only after the table exists. Writes pass the
 * entity through CreatePersistableAdapter, which returns it unchanged unless a subclass maps it to
 * another instance. Subclasses must decide what existence means.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts.Persistence;
using SQLite;

namespace Syrovio.Bt.Core.Persistence
{
    public abstract class DataStoreBase<T> : IDataStore<T> where T : class, new()
    {
        protected SQLiteAsyncConnection Connection => this._connectionProvider.Connection;

        private readonly IConnectionProvider _connectionProvider;
        /// <summary>
        /// Started once per store; awaiting the finished task again returns at once, and if
        /// creation failed every awaiting call rethrows that same exception.
        /// </summary>
        protected readonly Task EnsureTableCreated;

        protected DataStoreBase(IConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
            this.EnsureTableCreated = Connection.CreateTableAsync<T>();
        }

        /// <summary>
        /// A new entity may be saved only when ExistsAsync finds no match.
        /// </summary>
        public async virtual Task<bool> CanSaveAsync(T entity)
        {
            await EnsureTableCreated;
            var exists = await this.ExistsAsync(entity);
            return !exists;
        }

        public abstract Task<bool> ExistsAsync(T entity);

        /// <summary>
        /// FindAsync looks up by primary key and returns null when no row has that key.
        /// </summary>
        public async virtual Task<T> LoadAsync(object someKey)
        {
            await EnsureTableCreated;
            var result = await Connection.FindAsync<T>(someKey);
            return result;
        }

        public async virtual Task<List<T>> LoadAllAsync()
        {
            await EnsureTableCreated;
            return await Connection.Table<T>().ToListAsync();
        }

        public async virtual Task RemoveAsync(T entity)
        {
            await EnsureTableCreated;
            await Connection.DeleteAsync(CreatePersistableAdapter(entity));
        }

        public async virtual Task SaveOrUpdateAsync(T entity)
        {
            await EnsureTableCreated;
            await Connection.InsertOrReplaceAsync(CreatePersistableAdapter(entity));
        }

        public async virtual Task InsertAsync(T entity)
        {
            await EnsureTableCreated;
            await Connection.InsertAsync(CreatePersistableAdapter(entity));
        }

        public async virtual Task UpdateAsync(T entity)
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
            return await this.Connection.Table<T>().CountAsync();
        }

        protected virtual T CreatePersistableAdapter(T entity)
        {
            return entity;
        }
    }
}
