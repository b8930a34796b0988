/*
 * Portrait launcher activity kept out of history, whose splash behaviour comes from
 * SplashScreenBase with Setup.
 */
using Android.App;
using Android.Content.PM;
using Syrovio.Bt.Core.Droid;

namespace Syrovio.BT.Control.Droid
{
    [Activity(MainLauncher = true, NoHistory = true, Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : SplashScreenBase<Setup>
    { }
}
