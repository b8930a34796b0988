/*
 * Static holder for a file the app was opened with. SetIntent checks the launch intent, classifies
 * the file by its extension and opens a stream to it. Consumers read HasData, DataType and
 * DataStream, and Clear resets all three.
 */
using System.IO;

using Android.Content;
using Android.App;

namespace Syrovio.Xamarin.Core.Droid.Services
{
public static class StartupState
{
	public static bool HasData
	{
		get; private set;
	}

	public static StartupDataType DataType
	{
		get; private set;
	}

	public static Stream DataStream
	{
		get; private set;
	}

	public static void SetIntent(Intent splashScreenIntent)
	{
		// HasData is reset first, but DataType and DataStream keep their earlier values when the
		// intent is rejected below.
		HasData = false;

		if (splashScreenIntent == null)
			return;

		if (splashScreenIntent.Action != Intent.ActionView)
			return;

		if (splashScreenIntent.Scheme != "content" && splashScreenIntent.Scheme != "file")
			return;

		var ext = UriExtensions.GetExtension(Application.Context, splashScreenIntent.Data);
		// The comparison is case sensitive, so ".BIN" maps to None; a path that can't be resolved
		// gives a null or empty extension, which also maps to None.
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
			return;

		HasData = true;
		// The stream stays open until the caller closes it; Clear only drops the reference.
		DataStream = Application.Context.ContentResolver.OpenInputStream(splashScreenIntent.Data);
	}

	public static void Clear()
	{
		HasData = false;
		DataType = StartupDataType.None;
		DataStream = null;
	}
}
}
