/*
 * Exposes the app type given at construction, plus the package's version name and display label,
 * which are read from the Android package manager on every access rather than cached.
 */
using Android.App;
using Android.Content.PM;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.Shared.Common.Services
{
    public class AppInfo : IAppInfo
    {
        public AppInfo(AppType appType)
        {
            AppType = appType;
        }

        public AppType AppType { get; }

        public string Version
        {
            get { return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName; }
        }

        public string ApplicationName
        {
            get { return Application.Context.PackageManager.GetApplicationLabel(Application.Context.ApplicationInfo); }
        }
    }
}
