namespace Syrovio.T4TField.Maui.Contracts
{
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    /// <summary>
    /// Provides some information functions
    /// </summary>
    public interface IInfoUtils
    {
        /// <summary>
        /// Get the app version
        /// </summary>
        /// <returns>App version</returns>
        string GetAppVersion();

        /// <summary>
        /// Get the store name the app is available on
        /// </summary>
        /// <returns>Store name</returns>
        string GetStoreName();

        /// <summary>
        /// Get link to the store
        /// </summary>
        /// <returns>Store link</returns>
        string GetLinkToStore();

        /// <summary>
        /// Do we have external storage?
        /// </summary>
        /// <returns>True or false</returns>
        bool ExistExternalStorage();

        /// <summary>
        /// Get download folder path
        /// </summary>
        /// <returns>Download folder path</returns>
        string GetDownloadFolderPath();

        /// <summary>
        /// Gets the product name defined inf the Microsoft Store of Apple Store
        /// </summary>
        /// <param name="name">Product name</param>
        /// <returns>The product name concatenated with x</returns>
        string GetInAppBillingProductName(string name);

        /// <summary>
        /// Gets the default nfc reader type for specific platform
        /// </summary>
        /// <returns>Nfc reader type</returns>
        NfcReaderType GetDefaultNfcReaderType();
    }
}
