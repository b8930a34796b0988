/*
 * Supplies the app type given at construction, together with the installed package's version name
 * and display label, which are read from the Android package manager on each access.
 */
using System;
using Android.App;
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

        public string Version
        {
            // Flag 0 asks for no extra package details; only VersionName is used.
            get => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
        }

        public string ApplicationName => Application.Context.PackageManager.GetApplicationLabel(Application.Context.ApplicationInfo);

        public override string ToString()
        {
            var devel = string.Empty;
            return ApplicationName + " v" + Version + devel;
        }
    }
}
