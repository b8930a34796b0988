/*
 * Adds IP address, Wi-Fi, SSID and network-settings access to the connectivity plugin interface.
 */
using Plugin.Connectivity.Abstractions;

namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface IConnectivityService : IConnectivity
    {
        string GetIPAddress();
        bool HasWifi();
        void OpenNetworkSettings();
        string GetSSID();
    }
}
