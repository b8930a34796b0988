// Stand-in for MvvmCross.Plugin.File (MvxFileStoreBase): the file store over System.IO; a platform subclass
// may map app paths to its own folder through FullPath.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.File
{
    public abstract class MvxFileStoreBase : IMvxFileStore, IMvxFileStoreAsync
    {
        protected virtual string FullPath(string path) => path;

        public bool Exists(string path) => System.IO.File.Exists(FullPath(path));

        public void DeleteFile(string path)
        {
            System.IO.File.Delete(FullPath(path));
        }

        public void EnsureFolderExists(string folderPath)
        {
            Directory.CreateDirectory(FullPath(folderPath));
        }

        public string PathCombine(string items0, string items1) => Path.Combine(items0, items1);

        public Stream OpenRead(string path) => System.IO.File.OpenRead(FullPath(path));

        public Stream OpenWrite(string path) => new FileStream(FullPath(path), FileMode.Create, FileAccess.Write);

        public bool TryReadTextFile(string path, out string contents)
        {
            var ok = TryReadBinaryFile(path, out var bytes);
            // Encoding.UTF8.GetString keeps a leading byte order mark as a U+FEFF character;
            // MvvmCross reads text through a StreamReader, which detects the encoding from the
            // mark and drops it.
            contents = ok ? System.Text.Encoding.UTF8.GetString(bytes) : null;
            return ok;
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            try
            {
                contents = System.IO.File.ReadAllBytes(FullPath(path));
                return true;
            }
            catch (IOException)
            {
                contents = null;
                return false;
            }
        }

        public System.Collections.Generic.IEnumerable<string> GetFilesIn(string folderPath) => Directory.EnumerateFiles(FullPath(folderPath));

        public async Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path, CancellationToken cancellationToken = default)
        {
            var fullPath = FullPath(path);
            if (!System.IO.File.Exists(fullPath))
            {
                return TryResult.Create<byte[]>(false, null);
            }
            try
            {
                return TryResult.Create(true, await System.IO.File.ReadAllBytesAsync(fullPath, cancellationToken).ConfigureAwait(false));
            }
            catch (IOException)
            {
                return TryResult.Create<byte[]>(false, null);
            }
        }

        public Task WriteFileAsync(string path, byte[] contents, CancellationToken cancellationToken = default)
        {
            return System.IO.File.WriteAllBytesAsync(FullPath(path), contents, cancellationToken);
        }
    }
}
