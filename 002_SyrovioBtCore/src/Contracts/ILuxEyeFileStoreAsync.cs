/*
 * Reads a whole stream into a string or a byte array asynchronously, with or without a
 * cancellation token, and wraps each outcome in an MvvmCross TryResult.
 */
using MvvmCross.Plugin.File;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface ILuxEyeFileStoreAsync
    {
        Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream);

        Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken);

        Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream);

        Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken);
    }
}
