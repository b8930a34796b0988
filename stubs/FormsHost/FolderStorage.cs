// Stand-in for the app's private storage on the phone (IIsolatedStorageFile): a folder on this machine.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// Every path is joined to the root folder created at construction, and each call finishes
    /// before its completed task is returned.
    /// </summary>
    internal sealed class FolderStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public FolderStorage(string root)
        {
            this._root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(this._root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(this.Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(this.Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(this.Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(this.Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(this.Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(this.Full(path), mode, access, share));
    }
}
