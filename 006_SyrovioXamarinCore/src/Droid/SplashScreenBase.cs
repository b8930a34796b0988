/*
 * Shows the splash layout with the status bar hidden until MvvmCross reports setup done, then
 * starts MainActivity once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

using MvvmCross.Droid.Views;

namespace Syrovio.Xamarin.Core.Droid
{
public abstract class SplashScreenBase : MvxSplashScreenActivity
{
	/// <summary>
	/// Set on the first InitializationComplete call, so later calls return early and MainActivity
	/// is never started twice.
	/// </summary>
	private bool _isInitializationComplete;

	protected SplashScreenBase() : base(Resource.Layout.SplashScreen)
	{
	}

	protected override void RequestWindowFeatures()
	{
		base.RequestWindowFeatures();

		Window.DecorView.SystemUiVisibility = StatusBarVisibility.Hidden;
	}

	public override void InitializationComplete()
	{
		if (_isInitializationComplete)
		{
			return;
		}

		_isInitializationComplete = true;

		// Copying the incoming intent keeps its action, data and extras, so MainActivity sees the
		// same launch request.
		var mainActivityStartIntent = new Intent(Intent);
		mainActivityStartIntent.SetClass(ApplicationContext, typeof(MainActivity));

		StartActivity(mainActivityStartIntent);
	}
}
}
