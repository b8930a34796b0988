/*
 * Adds async stream readers to the MvvmCross Android file store, returning text or bytes inside a
 * TryResult. Every reader passes its work to TryReadStreamCommonAsync, which traces any exception
 * and turns it into a false result, so callers see failures only through that flag. The lambda
 * captures the content and returns it with the flag. Failed binary reads return null content, and
 * failed text reads return an empty string.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugins.File;
using MvvmCross.Plugins.File.Droid;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Contracts;

namespace Syrovio.Xamarin.Core.Shared.Services
{
    /// <summary>
    /// Extending the FileStore with the async methods that we need
    /// </summary>
    public class LuxeyeFileStoreAsync : MvxAndroidFileStore, ILuxeyeFileStoreAsync
    {
        private const int BufferSize = 1024;

        public async Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream)
        {
            var content = "";
            return TryResult.Create(await TryReadStreamCommonAsync(inputStream, async stream =>
            {
                // Disposing the StreamReader also closes the input stream, so the caller's stream
                // cannot be used afterwards.
                using (var reader = new StreamReader(stream))
                {
                    content = await reader.ReadToEndAsync().ConfigureAwait(false);
                    return true;
                }
            }).ConfigureAwait(false), content);
        }

        public async Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            var contentStringBuilder = new StringBuilder();

            var result = await TryReadStreamCommonAsync(inputStream, async stream =>
            {
                using (var reader = new StreamReader(stream))
                {
                    var buffer = new char[BufferSize];
                    // ReadAsync() returns 0 once the end of the stream has been reached
                    while (true)
                    {
                        // Cancellation is checked before each read of up to 1024 chars. A
                        // 2500-char stream takes reads of 1024, 1024 and 452, then a 0-length read
                        // ends the loop. A cancelled read returns false and the partial text is
                        // discarded.
                        if (cancellationToken.IsCancellationRequested)
                            return false;
                        var readCount = await reader.ReadAsync(buffer, 0, BufferSize);
                        if (readCount == 0)
                            break;
                        contentStringBuilder.Append(buffer, 0, readCount);
                    }
                    return true;
                }
            }).ConfigureAwait(false);
            return TryResult.Create(result, result ? contentStringBuilder.ToString() : string.Empty);
        }

        public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream)
        {
            byte[] content = null;

            var result = await TryReadStreamCommonAsync(inputStream, async stream =>
            {
                // Unlike the text readers, this does not dispose the input stream.
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms).ConfigureAwait(false);
                    content = ms.ToArray();
                    return true;
                }
            }).ConfigureAwait(false);
            return TryResult.Create(result, content);
        }

        public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            byte[] content = null;

            var result = await TryReadStreamCommonAsync(inputStream, async stream =>
            {
                using (var ms = new MemoryStream())
                {
                    // A cancelled token can make CopyToAsync throw, which the common helper turns
                    // into false; the check below also fails the read if cancellation arrives
                    // after the copy completes.
                    await stream.CopyToAsync(ms, BufferSize, cancellationToken).ConfigureAwait(false);
                    if (cancellationToken.IsCancellationRequested) return false;
                    content = ms.ToArray();
                    return true;
                }
            }).ConfigureAwait(false);
            return TryResult.Create(result, content);
        }

        private static async Task<bool> TryReadStreamCommonAsync(Stream inputStream,
            Func<Stream, Task<bool>> streamAction)
        {
            // The action's own false result, such as on cancellation, passes through unchanged;
            // only an exception is traced and mapped to false.
            try
            {
                return await streamAction.Invoke(inputStream).ConfigureAwait(false);

            }
            catch (Exception exception)
            {
                Mvx.Trace(exception.Message);
                return false;
            }
        }
    }
}
