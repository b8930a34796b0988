using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugins.File;

namespace Syrovio.Xamarin.Core.Contracts
{
	public interface ILuxeyeFileStoreAsync: IMvxFileStoreAsync
	{
		/// <summary>
		/// Reads the file as string asynchronous.
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		/// <returns></returns>
		Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream);
		/// <summary>
		/// Reads the file as string asynchronous.
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns></returns>
		Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken);
		/// <summary>
		/// Reads the file as binary asynchronous.
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		/// <returns></returns>
		Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream);
		/// <summary>
		/// Reads the file as binary asynchronous.
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns></returns>
		Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken);
	}
}
