// Stand-in for MvvmCross.Plugin.File (IMvxFileStore, IMvxFileStoreAsync): file access by path.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.File
{
    /// <summary>
    /// Only part of MvvmCross' IMvxFileStore, which also has members such as WriteFile,
    /// FolderExists and TryMove.
    /// </summary>
    public interface IMvxFileStore
    {
        bool Exists(string path);
        void DeleteFile(string path);
        void EnsureFolderExists(string folderPath);
        string PathCombine(string items0, string items1);
        Stream OpenRead(string path);
        Stream OpenWrite(string path);
        bool TryReadTextFile(string path, out string contents);
        bool TryReadBinaryFile(string path, out byte[] contents);
        IEnumerable<string> GetFilesIn(string folderPath);
    }

    public interface IMvxFileStoreAsync
    {
        Task WriteFileAsync(string path, byte[] contents, CancellationToken cancellationToken = default);
    }
}
