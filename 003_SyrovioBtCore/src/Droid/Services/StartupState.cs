/*
 * Holds, in static properties, a file handed to the app through a view intent so that it can be
 * imported after startup. SetIntent accepts only ActionView with a content or file URI whose file
 * name ends in one of the recognised extensions. For those it sets DataType, sets HasData and
 * opens an input stream on the URI. Clear resets all three properties.
 */
using System.IO;
using Android.Content;
using Android.Net;

namespace Syrovio.Bt.Core.Droid.Services
{
    public static class StartupState
    {
        public static bool HasData { get; private set; }

        public static StartupDataType DataType { get; private set; }

        public static Stream DataStream { get; private set; }

        public static void SetIntent(Intent splashScreenIntent)
        {
            // HasData is reset first, so every early return below leaves it false even when an
            // earlier intent had set it.
            HasData = false;

            if (splashScreenIntent == null)
                return;

            if (splashScreenIntent.Action != Intent.ActionView)
                return;

            if (splashScreenIntent.Scheme != ContentResolver.SchemeContent && splashScreenIntent.Scheme != ContentResolver.SchemeFile)
            {
                return;
            }

            var ext = UriExtensions.GetExtension(Android.App.Application.Context, splashScreenIntent.Data);
            // The extension is taken from the display name or the path, e.g. a file named lamp.bin
            // maps to a firmware import. Matching is case-sensitive, so ".BIN" or a null extension
            // falls to None.
            switch (ext)
            {
                case ".osrambtprofile":
                    DataType = StartupDataType.ImportProfile;
                    break;
                case ".osrambtcontroller":
                    DataType = StartupDataType.ImportController;
                    break;
                case ".bin":
                    DataType = StartupDataType.ImportFirmware;
                    break;
                case ".osrambtdb":
                    DataType = StartupDataType.ImportDataBase;
                    break;
                case ".luxeyedb":
                    DataType = StartupDataType.ImportLuxEyeDataBase;
                    break;
                default:
                    DataType = StartupDataType.None;
                    break;
            }

            if (DataType == StartupDataType.None)
            {
                return;
            }

            HasData = true;

            // The stream is opened here and left open for whoever reads DataStream.
            DataStream = Android.App.Application.Context.ContentResolver.OpenInputStream(splashScreenIntent.Data);
        }

        public static void Clear()
        {
            HasData = false;
            DataType = StartupDataType.None;
            DataStream = null;
        }
    }
}
