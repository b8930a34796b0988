/*
 * Reads a stream fully, as text or as bytes, and reports success together with the content. Every
 * read goes through TryReadStreamCommonAsync, which turns any exception into a false result. The
 * content variable is filled by the lambda, so on failure it keeps its initial value.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Services
{
	public class LuxEyeFileStoreAsync : ILuxEyeFileStoreAsync
	{
		private const int BufferSize = 1024;

		public async Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream)
		{
			var content = "";
			return TryResult.Create(await TryReadStreamCommonAsync(inputStream, async stream =>
			{
				// Disposing the StreamReader also closes inputStream, so the caller's stream is
				// unusable afterwards.
				using (var reader = new StreamReader(stream))
				{
					var text = await reader.ReadToEndAsync().ConfigureAwait(false);
					content = text;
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
					int count;
					while ((count = await reader.ReadAsync(buffer, 0, BufferSize)) > 0)
					{
						// Cancellation is checked only after each read of up to 1024 chars. A
						// cancelled read returns false and the partial text is dropped.
						if (cancellationToken.IsCancellationRequested)
						{
							return false;
						}
						contentStringBuilder.Append(buffer, 0, count);
					}
					return true;
				}
			}).ConfigureAwait(false);
			return TryResult.Create(result, result ? contentStringBuilder.ToString() : string.Empty);
		}

		public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream)
		{
			byte[] content = null;
			return TryResult.Create(await TryReadStreamCommonAsync(inputStream, async stream =>
			{
				using (var ms = new MemoryStream())
				{
					await stream.CopyToAsync(ms).ConfigureAwait(false);
					content = ms.ToArray();
					return true;
				}
			}).ConfigureAwait(false), content);
		}

		public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken)
		{
			byte[] content = null;
			return TryResult.Create(await TryReadStreamCommonAsync(inputStream, async stream =>
			{
				using (var ms = new MemoryStream())
				{
					// Cancellation during the copy throws, which TryReadStreamCommonAsync turns
					// into false, leaving content null. The check after the copy covers
					// cancellation that arrives after the copy has finished.
					await stream.CopyToAsync(ms, BufferSize, cancellationToken).ConfigureAwait(false);
					if (cancellationToken.IsCancellationRequested)
					{
						return false;
					}
					content = ms.ToArray();
					return true;
				}
			}).ConfigureAwait(false), content);
		}
		private static async Task<bool> TryReadStreamCommonAsync(Stream inputStream, Func<Stream, Task<bool>> streamAction)
		{
			try
			{
#pragma warning disable 618
				// Both exceptions and a false result from the action come back as false, so
				// callers cannot tell the two apart.
				return await streamAction(inputStream).ConfigureAwait(false);
#pragma warning restore 618
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
