/*
 * Reports the app type given at construction, plus the installed package's version name and label,
 * both read from the Android package manager on every access.
 */
using Android.App;
using Android.Content.PM;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class AppInfo : IAppInfo
    {
        public AppInfo(AppType appType)
        {
            AppType = appType;
        }

        public AppType AppType { get; }

        public string Version => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

        public string ApplicationName => Application.Context.PackageManager.GetApplicationLabel(Application.Context.ApplicationInfo);

        /// <summary>
        /// For label MyApp and version 1.2 this gives "MyApp v1.2".
        /// </summary>
        public override string ToString() => $"{ApplicationName} v{Version}{string.Empty}";
    }
}
