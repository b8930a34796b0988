/*
 * Before MAUI starts, OnCreate compares the saved version string with the current one and wipes
 * preferences on a mismatch. CreateMauiApp then passes RegisterServices as a callback to add the
 * Android services.
 */
using System;
using Android.App;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Platforms;
using Syrovio.T4TField.Maui.Platforms.Contracts;

namespace Syrovio.T4TField.Maui
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        public override void OnCreate()
        {
            var newVersionCode = AppInfo.VersionString;
            // The default is an empty string, so a first run with a non-empty version also counts
            // as a mismatch.
            var oldVersionCode = Preferences.Default.Get("app_version_code", "", null);

            if (!oldVersionCode.Equals(newVersionCode))
            {
                // Clearing before Set keeps the new version through the wipe.
                Preferences.Default.Clear();
                Preferences.Default.Set("app_version_code", newVersionCode);
            }
            base.OnCreate();
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp(RegisterServices);

        private static void RegisterServices(MauiAppBuilder builder)
        {
            // One instance serves both interfaces, so either one resolves to the same object.
            var androidUtils = new AndroidUtils();

            builder.Services.AddSingleton<IAndroidUtils>(androidUtils);
            builder.Services.AddSingleton<ISystemUtils>(androidUtils);
            builder.Services.AddSingleton<TabGestureService, TabGestureService>();
        }
    }
}
