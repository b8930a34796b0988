using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Contracts.Persistence
{
	public interface IDataStore<T>
	{
		/// <summary>
		/// Saves the or update asynchronous.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		Task SaveOrUpdateAsync(T entity);
		/// <summary>
		/// Loads all asynchronous.
		/// </summary>
		/// <returns></returns>
		Task<List<T>> LoadAllAsync();
		/// <summary>
		/// Loads the asynchronous.
		/// </summary>
		/// <param name="someKey">Some key.</param>
		/// <returns></returns>
		Task<T> LoadAsync(object someKey);
		/// <summary>
		/// Existses the asynchronous.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		Task<bool> ExistsAsync(T entity);
		/// <summary>
		/// Determines whether this instance can save asynchronous.
		/// </summary>
		/// <param name="entity">The entity to save.</param>
		/// <returns></returns>
		Task<bool> CanSaveAsync(T entity);
		/// <summary>
		/// Removes the asynchronous.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		Task RemoveAsync(T entity);
		/// <summary>
		/// Inserts the asynchronous.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		Task InsertAsync(T entity);
		/// <summary>
		/// Updates the asynchronous.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		Task UpdateAsync(T entity);

		/// <summary>
		/// Removes all asynchronous.
		/// </summary>
		/// <returns></returns>
		Task RemoveAllAsync();

		/// <summary>
		/// Counts the asynchronous.
		/// </summary>
		/// <returns></returns>
		Task<int> CountAllAsync();
	}
}
