// Stand-in for 009's Android InfoUtils (src/Utils/InfoUtils.cs, out of the build): the app's version from AppInfo, the
// store link with the app's package name, downloads in the Download folder of the host's data folder, and the phone's
// own NFC reader as the default reader (the host's MobileNfcReader).
using Microsoft.Maui.ApplicationModel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.T4TField.Maui.Platforms
{
    public class InfoUtils : IInfoUtils
    {
        public string GetAppVersion() => AppInfo.Current.VersionString;

        public string GetStoreName() => "Google Play";

        public string GetLinkToStore() => $"http://play.google.com/store/apps/details?id={AppInfo.Current.PackageName}";

        // The phone's storage is emulated (internal), as on most phones.
        public bool ExistExternalStorage() => false;

        public string GetDownloadFolderPath() => Path.Combine(MauiHost.Host.DataFolder, "Download");

        public string GetInAppBillingProductName(string name)
        {
            return name?.Replace(" (Tuner4TRONIC Field: NFC programming of LED drivers)", "");
        }

        public NfcReaderType GetDefaultNfcReaderType() => NfcReaderType.Mobile;
    }
}
