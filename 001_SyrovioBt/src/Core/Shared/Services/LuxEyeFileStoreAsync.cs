/*
 * Reads a whole stream into a string or a byte array and reports success as a boolean paired with
 * the content. Each public method passes a reading lambda to TryReadStreamCommonAsync, which turns
 * any exception thrown while reading into false. The lambda fills a captured local, which is then
 * passed to TryResult.Create. The cancellable overloads also return false when the token is set.
 * In the string methods the StreamReader disposes the given stream when it finishes.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using MvvmCross.Platforms.Android;
using MvvmCross.ViewModels;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Services
{
    public class LuxEyeFileStoreAsync : ILuxEyeFileStoreAsync
    {
        private const int BufferSize = 1024;

        public async Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream)
        {
            // Stays empty if reading throws, so a failed result carries an empty string.
            string content = "";

            // Arguments are evaluated left to right, so content is read only after the awaited
            // call has had the chance to assign it.
            return TryResult.Create(
                await TryReadStreamCommonAsync(
                    inputStream,
                    async stream =>
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            content = await reader.ReadToEndAsync().ConfigureAwait(false);
                            return true;
                        }
                    }
                ).ConfigureAwait(false),
                content);
        }

        public async Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            var contentStringBuilder = new StringBuilder();
            var result = await TryReadStreamCommonAsync(inputStream, async stream =>
                {
                    using (var reader = new StreamReader(stream))
                    {
                        char[] buffer = new char[BufferSize];

                        while (true)
                        {
                            // Checked before every chunk, so cancellation stops between chunks.
                            // The method then returns false with an empty string and drops any
                            // text already collected.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                return false;
                            }

                            // Reads at most 1024 characters per call. A 2500-character stream is
                            // appended as 1024, 1024 and 452, and the next read of length 0 ends
                            // the loop.
                            var bytesRead = await reader.ReadAsync(buffer, 0, BufferSize);
                            if (bytesRead == 0)
                            {
                                break;
                            }

                            contentStringBuilder.Append(buffer, 0, bytesRead);
                        }

                        return true;
                    }
                }
            ).ConfigureAwait(false);

            return TryResult.Create(result, result ? contentStringBuilder.ToString() : string.Empty);
        }

        public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream)
        {
            // Left null when the copy throws, so a failure pairs false with null.
            byte[] content = null;

            return TryResult.Create(
                await TryReadStreamCommonAsync(inputStream,
                    async stream => {
                            using (var ms = new MemoryStream())
                            {
                                await stream.CopyToAsync(ms).ConfigureAwait(false);
                                content = ms.ToArray();
                                return true;
                            }
                        }
                ).ConfigureAwait(false),
                content);
        }

        public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            byte[] content = null;

            return TryResult.Create(
                await TryReadStreamCommonAsync(inputStream,
                    async stream => {
                            using (var ms = new MemoryStream())
                            {
                                // Copies with a 1024-byte buffer. A cancelled token can make the
                                // copy throw, which the common helper turns into false. The check
                                // below catches a token that is set just after the last chunk has
                                // been copied.
                                await stream.CopyToAsync(ms, 1024, cancellationToken).ConfigureAwait(false);

                                if (cancellationToken.IsCancellationRequested)
                                {
                                    return false;
                                }

                                content = ms.ToArray();
                                return true;
                            }
                        }
                ).ConfigureAwait(false),
                content);
        }

        /// <summary>
        /// This is the one error boundary for all four readers: any exception from the action,
        /// cancellation included, becomes false instead of propagating to the caller.
        /// </summary>
        private static async Task<bool> TryReadStreamCommonAsync(Stream inputStream, Func<Stream, Task<bool>> streamAction)
        {
            try
            {
                return await streamAction(inputStream).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
