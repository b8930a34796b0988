/*
 * Supplies Android device details, each read afresh on every call from the running app's package
 * or from Android environment APIs, with no cached state.
 */
using Syrovio.T4TField.Maui.Contracts;

namespace Syrovio.T4TField.Maui.Utils;

internal class InfoUtils : IInfoUtils
{
    /// <summary>
    /// Reads VersionName from the package info of this app's own package name; flag 0 requests no
    /// extra package details.
    /// </summary>
    public string GetAppVersion() => Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName.ToString();
    public string GetStoreName() => "Google Play";

    public string GetLinkToStore()
    {
        return $"http://play.google.com/store/apps/details?id={Android.App.Application.Context.PackageName}";
    }

    public bool ExistExternalStorage() => Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted;

    public string GetDownloadFolderPath()
    {
        var downloadsDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
        return downloadsDirectory.AbsolutePath;
    }

    public string GetInAppBillingProductName(string? name)
    {
        // A null name stays null; only that exact suffix is removed, and any other text comes back
        // unchanged.
        return name?.Replace(" (Tuner4TRONIC Field: NFC programming of LED drivers)", "");
    }

    public Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType GetDefaultNfcReaderType()
    {
        return Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType.HardwareReader;
    }
}
