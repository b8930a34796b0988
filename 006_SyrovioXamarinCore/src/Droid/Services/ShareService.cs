/*
 * Shares one or several files through the Android share chooser. Each path becomes a content URI
 * from the app's FileProvider, is attached to a send intent that grants read access, and the
 * chooser is started from MainActivity. ShareServiceBase calls these overrides, and
 * GetSharedFilesFolderPath gives it a folder inside the app's private files.
 */
using System.Collections.Generic;
using System.IO;

using Syrovio.Xamarin.Core.Contracts.Persistence;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;

using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using MvvmCross.Platform.Droid;

using Syrovio.Xamarin.Core.Services;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.Droid.Services
{
public class ShareService : ShareServiceBase
{
	/// <summary>
	/// Application context used for the package name, the files directory and FileProvider lookups,
	/// so no activity is held.
	/// </summary>
	readonly Context _applicationContext;

	public ShareService(IMvxFileStore fileStore, IMvxAndroidGlobals androidGlobals, IConnectionProvider connectionProvider, ICryptographyService cryptographyService)
		: base(fileStore, connectionProvider, cryptographyService) => _applicationContext = androidGlobals.ApplicationContext;

	protected override void ShareFile(string filePath, string mimeType, string subject, string text, string title)
	{
		var contentUri = GetShareableFileUri(filePath);

		var intent = new Intent(Intent.ActionSend);
		intent.PutExtra(Intent.ExtraText, text);
		intent.PutExtra(Intent.ExtraSubject, subject);
		intent.PutExtra(Intent.ExtraStream, contentUri);
		intent.SetType(mimeType);
		// Without this flag the receiving app could not open the content URI, because the file
		// sits in private storage.
		intent.AddFlags(ActivityFlags.GrantReadUriPermission);

		ShowIntentChooser(intent, title);
	}

	protected override void ShareFiles(IList<string> filesPaths, string mimeType, string subject, string text, string title)
	{
		var contentUris = new List<IParcelable>();

		foreach (var filePath in filesPaths)
		{
			// Null or empty paths are skipped, so the stream list can be shorter than the input or
			// even empty.
			if (string.IsNullOrEmpty(filePath))
			{
				continue;
			}

			var contentUri = GetShareableFileUri(filePath);
			contentUris.Add(contentUri);
		}

		var intent = new Intent(Intent.ActionSendMultiple);
		intent.PutExtra(Intent.ExtraText, text);
		intent.PutExtra(Intent.ExtraSubject, subject);
		// The multiple-send intent carries the URIs as a parcelable list under the same stream
		// extra.
		intent.PutParcelableArrayListExtra(Intent.ExtraStream, contentUris);

		intent.SetType(mimeType);
		intent.AddFlags(ActivityFlags.GrantReadUriPermission);

		ShowIntentChooser(intent, title);
	}

	Android.Net.Uri GetShareableFileUri(string filePath)
	{
		var file = new Java.IO.File(filePath);
		// Requests deletion of the file when the virtual machine exits normally.
		file.DeleteOnExit();

		// The authority must match the provider declared in the manifest, e.g. package a.b gives
		// a.b.fileprovider; GetUriForFile throws if the file lies outside the provider's
		// configured paths.
		var uriPath = $"{_applicationContext.PackageName}.fileprovider";
		var contentUri = FileProvider.GetUriForFile(_applicationContext, uriPath, file);
		return contentUri;
	}

	static void ShowIntentChooser(Intent intent, string title)
	{
		var mainActivity = Mvx.Resolve<MainActivity>();
		mainActivity.StartActivity(Intent.CreateChooser(intent, title));
	}

	protected override string GetSharedFilesFolderPath()
	{
		// The FileProvider paths must cover this folder for GetShareableFileUri to succeed on
		// files written here.
		return Path.Combine(_applicationContext.FilesDir.Path, "share");
	}
}
}
