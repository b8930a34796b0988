/*
 * Splash activity that shows the splash layout and, once startup runs, forwards its own launching
 * intent to MainActivity. The intent is copied, so the action and data an opening app supplied,
 * such as a file to import, reach MainActivity unchanged.
 */
using System.Threading.Tasks;
using MvvmCross.Forms.Platforms.Android.Core;
using MvvmCross.Forms.Platforms.Android.Views;
using Android.OS;
using Android.Views;

namespace Syrovio.Bt.Core.Droid
{
    public class SplashScreenBase<TMvxAndroidSetup> : MvxFormsSplashScreenActivity<TMvxAndroidSetup, PlatformMvxApp, PlatformFormsApp>
        where TMvxAndroidSetup : MvxFormsAndroidSetup<PlatformMvxApp, PlatformFormsApp>, new()
    {
        private bool _isInitializationComplete;

        public SplashScreenBase()
            : base(Resource.Layout.SplashScreen)
        {
        }

        protected override void RequestWindowFeatures()
        {
            base.RequestWindowFeatures();
            // LayoutStable with LayoutFullscreen lets the splash layout draw under the status bar
            // while the system insets stay fixed.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        protected override Task RunAppStartAsync(Bundle bundle)
        {
            var intent = new Android.Content.Intent(Intent);
            intent.SetClass(ApplicationContext, typeof(MainActivity));
            StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
