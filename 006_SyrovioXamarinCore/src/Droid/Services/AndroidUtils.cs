/*
 * Platform helpers that end the process and toggle the keep-screen-on flag on the MainActivity
 * window; the three permission checks return fixed true values.
 */
using Android.Views;

using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.Droid.Services
{
public class AndroidUtils: IAndroidUtils, ISystemUtils
{
	/// <summary>
	/// Kills this process by its own pid rather than finishing activities.
	/// </summary>
	public void CloseApp() => Android.OS.Process.KillProcess(Android.OS.Process.MyPid());

	public void PreventControllerSleep(bool shouldPrevent)
	{
		try
		{
			// Any failure to resolve MainActivity or change its window flags is logged as a
			// warning and otherwise ignored.
			var window = MvvmCross.Platform.Mvx.Resolve<MainActivity>().Window;
			if (shouldPrevent)
				window.AddFlags(WindowManagerFlags.KeepScreenOn);
			else
				window.ClearFlags(WindowManagerFlags.KeepScreenOn);
		}
		catch (System.Exception ex)
		{
			Track.TrackWarning(ex, GetType().Name);
		}
	}

	public bool IsLocationServiceDisabled() => true;
	public bool IsGpsAuthorizationGranted() => true;
	public bool IsBluetoothAuthorizationGranted() => true;
}
}
