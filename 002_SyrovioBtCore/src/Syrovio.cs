/*
 * Exposes app-wide flags: the app type, fetched from `IAppInfo` through the service locator on
 * every access, and a mutable `AppState` that the static constructor sets to `Resumed`.
 * `IsAdminApp` and `IsUserApp` compare against the Config and Control types respectively.
 */
namespace Syrovio.Bt.Core
{
    using Contracts;
    using Utils;

    public static class Syrovio
    {
        public static string MRGesturesLicenseKey =>
            appInfo.AppType == AppType.Config
                ? "<MR_GESTURES_LICENSE_KEY_CONFIG>"
                : "<MR_GESTURES_LICENSE_KEY_CONTROL>";

        public static AppType AppType => appInfo.AppType;
        public static bool IsAdminApp => appInfo.AppType == AppType.Config;
        public static bool IsUserApp => appInfo.AppType == AppType.Control;

        public static AppState AppState { get; set; }

        static Syrovio()
        {
            Syrovio.AppState = AppState.Resumed;
        }

        static IAppInfo appInfo => ServiceUtils.GetService<IAppInfo>();
    }
}
