// Stand-in for 003 Droid/Services/ShareService (the phone's share sheet): ShareServiceBase writes the files to share
// into the "share" folder of the app's data folder; what would go to the share sheet is printed.
using System.Collections.Generic;
using System.IO;
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Services;

namespace FormsHost.Bt
{
    public class ShareService : ShareServiceBase
    {
        public ShareService(IMvxFileStore fileStore, IConnectionProvider connectionProvider, ICryptographyService cryptographyService)
            : base(fileStore, connectionProvider, cryptographyService)
        {
        }

        protected override void ShareFile(string filePath, string mimeType, string subject, string text, string title)
        {
            ShareFiles(new[] { filePath }, mimeType, subject, text, title);
        }

        protected override void ShareFiles(IList<string> filesPaths, string mimeType, string subject, string text, string title)
        {
            Screen.Note($"share \"{title}\": subject \"{subject}\", text \"{text}\", {mimeType}: {string.Join(", ", filesPaths)}");
        }

        protected override string GetSharedFilesFolderPath() => Path.Combine(Host.DataFolder, "share");
    }
}
