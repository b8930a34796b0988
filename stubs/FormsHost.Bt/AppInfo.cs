// Stand-in for 001/003 Shared/Common/Services/AppInfo, which reads the name and version from the Android package
// manager: here they are the started program's (the entry assembly's product name and version).
using System.Reflection;
using Syrovio.Bt.Core.Contracts;

namespace FormsHost.Bt
{
    public class AppInfo : IAppInfo
    {
        public AppInfo(AppType appType)
        {
            AppType = appType;
        }

        public AppType AppType { get; }

        public string Version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? string.Empty;

        public string ApplicationName => Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product
            ?? Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty;

        public override string ToString() => ApplicationName + " v" + Version;
    }
}
