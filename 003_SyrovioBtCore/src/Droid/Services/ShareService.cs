/*
 * Shares files from the app's private storage by turning each path into a content URI served by
 * the app's FileProvider and opening the system chooser with a send intent. One file goes out
 * through ActionSend with a single stream extra, several through ActionSendMultiple with a list of
 * URIs. Both intents carry the subject and text and grant read access to the URIs.
 * GetSharedFilesFolderPath names the "share" folder inside the app's private files directory.
 */
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Net;
using Android.OS;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Droid.Services
{
    public class ShareService : ShareServiceBase
    {
        private readonly Context _applicationContext;

        public ShareService(
            IMvxFileStore fileStore,
            IMvxAndroidGlobals androidGlobals,
            IConnectionProvider connectionProvider,
            ICryptographyService cryptographyService)
            : base(fileStore, connectionProvider, cryptographyService)
        {
            // The application context supplies the package name for the provider authority and the
            // files directory for the share folder.
            _applicationContext = androidGlobals.ApplicationContext;
        }

        protected override void ShareFile(string filePath, string mimeType, string subject, string text, string title)
        {
            var uri = GetShareableFileUri(filePath);
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraText, text);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraStream, uri);
            intent.SetType(mimeType);
            // Without this flag the receiving app could not open the content URI, because the file
            // itself stays private to this app.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            ShowIntentChooser(intent, title);
        }

        protected override void ShareFiles(IList<string> filesPaths, string mimeType, string subject, string text, string title)
        {
            var fileUris = new List<IParcelable>();
            foreach (var filePath in filesPaths)
            {
                // Null or empty paths are skipped, so the intent lists only the real files. If
                // every entry is empty, the chooser still opens with no streams.
                if (string.IsNullOrEmpty(filePath))
                    continue;

                var uri = GetShareableFileUri(filePath);
                fileUris.Add(uri);
            }

            var intent = new Intent(Intent.ActionSendMultiple);
            intent.PutExtra(Intent.ExtraText, text);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, fileUris);
            intent.SetType(mimeType);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            ShareService.ShowIntentChooser(intent, title);
        }

        private Android.Net.Uri GetShareableFileUri(string filePath)
        {
            var file = new Java.IO.File(filePath);
            file.DeleteOnExit();
            // The authority is the package name plus ".fileprovider", e.g.
            // com.example.app.fileprovider. GetUriForFile throws if no provider with that
            // authority exists or if the file lies outside the folders that provider exposes.
            var authority = _applicationContext.PackageName + ".fileprovider";
            var uri = FileProvider.GetUriForFile(_applicationContext, authority, file);
            return uri;
        }

        private static void ShowIntentChooser(Intent intent, string title)
        {
            // The chooser is started from MainActivity resolved from the container. Starting an
            // activity from the application context would need the new-task flag.
            var currentActivity = ServiceUtils.GetService<MainActivity>();
            currentActivity.StartActivity(Intent.CreateChooser(intent, title));
        }

        protected override string GetSharedFilesFolderPath()
        {
            return Path.Combine(_applicationContext.FilesDir.Path, "share");
        }
    }
}
