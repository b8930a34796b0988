/*
 * Resolves a URI given to the app into a file path or display name so its extension can be read.
 * Document URIs from the external storage, downloads and media providers map to a path. Other
 * content URIs are queried for their data column, or for their display name with two providers.
 * File URIs give their path directly, and anything else gives null.
 */
using System;
using System.IO;

using Android.Content;
using Android.Net;
using Android.OS;
using Android.Database;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace Syrovio.Xamarin.Core.Droid.Services
{
public class UriExtensions
{
	/// <summary>
	/// Path.GetExtension keeps the leading dot and returns null for a null path, e.g. "a/b.bin"
	/// gives ".bin".
	/// </summary>
	public static string GetExtension(Context context, Uri uri) => Path.GetExtension(GetRealPathFromURI(context, uri));

	static string GetRealPathFromURI(Context context, Uri uri)
	{
		var sdk = (int)Build.VERSION.SdkInt;
		// Document URIs exist from API level 19; a document URI from an unlisted authority falls
		// through to null rather than to the content branch.
		if (sdk >= 19 && DocumentsContract.IsDocumentUri(context, uri))
		{
			if (IsExternalStorageDocument(uri))
			{
				var docId = DocumentsContract.GetDocumentId(uri);
				// The part of the document id before the colon names the volume, and only the
				// primary volume is mapped to a path.
				var split = docId.Split(':');
				var type = split[0];

				if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
					return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
			}
			else if (IsDownloadsDocument(uri))
			{
				var id = DocumentsContract.GetDocumentId(uri);
				// A downloads document id that is not numeric gives null.
				if (!long.TryParse(id, out var numericId))
					return null;
				var contentUri = ContentUris.WithAppendedId(Uri.Parse("content://downloads/public_downloads"), numericId);
				return GetDataColumn(context, contentUri, null, null);
			}
			else if (IsMediaDocument(uri))
			{
				var docId = DocumentsContract.GetDocumentId(uri);
				var split = docId.Split(':');
				var type = split[0];

				Android.Net.Uri contentUri = null;
				if ("image".Equals(type))
					contentUri = MediaStore.Images.Media.ExternalContentUri;
				else if ("video".Equals(type))
					contentUri = MediaStore.Video.Media.ExternalContentUri;
				else if ("audio".Equals(type))
					contentUri = MediaStore.Audio.Media.ExternalContentUri;
				// Selects the row by the id after the colon, e.g. "image:42" selects _id 42.
				var selection = "_id=?";
				var selectionArgs = new string[]{ split[1] };

				return GetDataColumn(context, contentUri, selection, selectionArgs);
			}
		}
		else if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
		{
			// These providers give no file path, so the display name is read instead and the
			// extension comes from that name.
			if (IsGoogleDriveDocument(uri))
				return GetDataColumn(context, uri, null, null, "_display_name");

			if (IsGmailDocument(uri))
				return GetDataColumn(context, uri, null, null, "_display_name");

			return GetDataColumn(context, uri, null, null);
		}
		else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
			return uri.Path;

		return null;
	}

	/// <summary>
	/// Queries only the requested column and returns the first row's value, or null when the cursor
	/// is null or empty. The cursor is closed in every case, and null is also returned if the
	/// column is missing or the provider rejects the query.
	/// </summary>
	static string GetDataColumn(Context context, Android.Net.Uri uri, string selection, string[] selectionArgs, string column = "_data")
	{
		ICursor cursor = null;
		var projection = new[] { column };

		try
		{
			cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
			if (cursor != null && cursor.MoveToFirst())
			{
				var index = cursor.GetColumnIndexOrThrow(column);
				return cursor.GetString(index);
			}
		}
		catch (Java.Lang.IllegalArgumentException)
		{
		}
		catch (Android.Database.Sqlite.SQLiteException)
		{
		}
		finally
		{
			if (cursor != null)
				cursor.Close();
		}

		return null;
	}

	static bool IsExternalStorageDocument(Uri uri) => "com.android.externalstorage.documents".Equals(uri.Authority);
	static bool IsDownloadsDocument(Uri uri) => "com.android.providers.downloads.documents".Equals(uri.Authority);
	static bool IsMediaDocument(Uri uri) => "com.android.providers.media.documents".Equals(uri.Authority);
	static bool IsGoogleDriveDocument(Uri uri) => "com.google.android.apps.docs.storage.legacy".Equals(uri.Authority);
	static bool IsGmailDocument(Uri uri) => "gmail-ls".Equals(uri.Authority);
}
}
