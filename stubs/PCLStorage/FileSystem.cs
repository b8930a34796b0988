// Stand-in for PCLStorage (FileSystem): the app's local storage is a real folder, named by the
// SYROVIO_STORAGE_DIR environment setting, or else "Syrovio/LocalStorage" in the local application-data folder.
using System;
using System.IO;

namespace PCLStorage
{
    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        private static readonly Lazy<IFileSystem> _current = new Lazy<IFileSystem>(() => new DesktopFileSystem());

        public static IFileSystem Current => _current.Value;

        private sealed class DesktopFileSystem : IFileSystem
        {
            public IFolder LocalStorage
            {
                get
                {
                    var path = Environment.GetEnvironmentVariable("SYROVIO_STORAGE_DIR");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Syrovio", "LocalStorage");
                    }
                    Directory.CreateDirectory(path);
                    return new FileSystemFolder(path);
                }
            }
        }
    }
}
