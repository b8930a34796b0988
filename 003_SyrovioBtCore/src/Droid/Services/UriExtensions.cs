/*
 * Derives a URI's file extension from its file name. For content URIs the name is the provider's
 * display-name column, for file URIs it is the last path segment, and any other scheme yields
 * null. Path.GetExtension then keeps the dot and suffix: "report.bin" gives ".bin", a name without
 * a dot gives an empty string, and null stays null.
 */
using System.IO;
using Android.Content;
using Android.Net;

namespace Syrovio.Bt.Core.Droid.Services
{
    public class UriExtensions
    {
        public static string GetExtension(Context context, Uri uri)
        {
            return Path.GetExtension(GetFileNameFromUri(context, uri));
        }

        private static string GetFileNameFromUri(Context context, Uri uri)
        {
            if ("content".Equals(uri.Scheme, System.StringComparison.OrdinalIgnoreCase))
            {
                return GetColumn(context, uri, null, null, Android.Provider.IOpenableColumns.DisplayName);
            }

            if ("file".Equals(uri.Scheme, System.StringComparison.OrdinalIgnoreCase))
            {
                return Path.GetFileName(uri.Path);
            }

            return null;
        }

        private static string GetColumn(
            Context context,
            Uri uri,
            string selection,
            string[] selectionArgs,
            string column)
        {
            Android.Database.ICursor cursor = null;
            string[] projection =
            {
                column
            };

            // The cursor is closed in finally, so it is released whether the query returns a row,
            // returns none or throws. A null cursor, an empty result, a missing column or a query
            // the provider rejects gives null.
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
    }
}
