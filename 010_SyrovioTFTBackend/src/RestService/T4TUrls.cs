using Plugin.Settings;

namespace Syrovio.TFTBackend.RestService
{
    /// <summary>
    /// Addresses of the online service, all under the address in the setting RestService.RestServiceUrlKey.
    /// </summary>
    public static class T4TUrls
    {
        public static string ServiceUrl => CrossSettings.Current.GetValueOrDefault(RestService.RestServiceUrlKey, string.Empty);

        public static string DDStoreApiUrl => GetT4TServiceUrl("ddstore/api");

        public static string GetT4TServiceUrl(string path) => CombineUrl(ServiceUrl, path);

        public static string CombineUrl(string baseUrl, string path)
        {
            return (baseUrl ?? string.Empty).TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/');
        }
    }
}
