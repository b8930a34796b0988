/*
 * Static app-wide facts: which app flavour is running, which controller types it may handle, and
 * the current app state, which starts as Resumed.
 */
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core
{
    public static class Syrovio
    {
        static Syrovio()
        {
            AppState = AppState.Resumed;
        }
        /// <summary>
        /// AppInfo is resolved from the MvvmCross container on every access, so these properties
        /// only work once the container is set up.
        /// </summary>
        public static bool IsUserApp => AppInfo.AppType == AppType.Control;

        public static string MRGesturesLicenseKey => IsUserApp
            ? "YOUR-MR-GESTURES-LICENSE-KEY-1"
            : "YOUR-MR-GESTURES-LICENSE-KEY-2";

        /// <summary>
        /// DaliEcoBt is supported by both flavours, while Switch, Dali and DaliBt are supported
        /// only by the Control app and Unknown by neither.
        /// </summary>
        public static bool IsControllerTypeSupported(ControllerCommunication.ControllerType type)
        {
            switch (type)
            {
                case ControllerCommunication.ControllerType.Unknown:
                    return false;
                case ControllerCommunication.ControllerType.Switch:
                    return IsUserApp;
                case ControllerCommunication.ControllerType.Dali:
                    return IsUserApp;
                case ControllerCommunication.ControllerType.DaliBt:
                    return IsUserApp;
                case ControllerCommunication.ControllerType.DaliEcoBt:
                    return true;
                default:
                    // An enum value with no case here throws instead of quietly counting as
                    // unsupported.
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public static bool IsAdminApp => AppInfo.AppType == AppType.Config;

        public static AppType AppType => AppInfo.AppType;

        public static AppState AppState { get; set; }

        private static IAppInfo AppInfo => MvvmCross.Platform.Mvx.Resolve<IAppInfo>();
    }
}
