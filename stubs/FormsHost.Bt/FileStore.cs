// Stand-in for MvvmCross.Plugin.File's Android file store (IMvxFileStore): a relative path is taken in the app's data
// folder (Host.DataFolder), as on the phone in the app's files folder.
using System.IO;
using MvvmCross.Plugin.File;

namespace FormsHost.Bt
{
    public class FileStore : MvxFileStoreBase
    {
        protected override string FullPath(string path) => Path.IsPathRooted(path) ? path : Path.Combine(Host.DataFolder, path);
    }
}
