/*
 * Generic async persistence contract: save-or-update, insert, update, remove one or all, load all
 * or by key, count, and existence and can-save checks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts.Persistence
{
    public interface IDataStore<T>
    {
        Task SaveOrUpdateAsync(T entity);

        Task<List<T>> LoadAllAsync();

        /// <summary>
        /// The key is typed as object, so each store decides what key type it accepts.
        /// </summary>
        Task<T> LoadAsync(object someKey);

        Task<bool> ExistsAsync(T entity);

        Task<bool> CanSaveAsync(T entity);

        Task RemoveAsync(T entity);

        Task InsertAsync(T entity);

        Task UpdateAsync(T entity);

        Task RemoveAllAsync();

        Task<int> CountAllAsync();
    }
}
