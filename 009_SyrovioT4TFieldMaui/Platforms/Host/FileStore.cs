// Stand-in for MvvmCross.Plugin.File's and MvvmCross.Plugin.ResourceLoader's Android plug-ins, which the backend's
// FileService is built with: a relative path is taken in the app's data folder (MauiHost.Host.DataFolder), as on the
// phone in the app's files folder; the app's resources (the phone's assets) are the files beside the program.
using MvvmCross.Base;
using MvvmCross.Plugin.File;

namespace Syrovio.T4TField.Maui.Platforms
{
    public class FileStore : MvxFileStoreBase, IMvxResourceLoader
    {
        protected override string FullPath(string path) => Path.IsPathRooted(path) ? path : Path.Combine(MauiHost.Host.DataFolder, path);

        public bool ResourceExists(string resourcePath) => File.Exists(Path.Combine(AppContext.BaseDirectory, resourcePath));

        public void GetResourceStream(string resourcePath, Action<Stream> streamAction)
        {
            using var stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, resourcePath));
            streamAction(stream);
        }
    }
}
