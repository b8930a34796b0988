// Stand-in for MvvmCross.Plugin.File (IMvxFileStore, IMvxFileStoreAsync): file access by path.
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.File
{
    public interface IMvxFileStore
    {
        bool Exists(string path);
        void DeleteFile(string path);
        void EnsureFolderExists(string folderPath);
    }

    public interface IMvxFileStoreAsync
    {
        Task<TryResult<byte[]>> TryReadBinaryFileAsync(string path, CancellationToken cancellationToken = default);
        Task WriteFileAsync(string path, byte[] contents, CancellationToken cancellationToken = default);
    }
}
