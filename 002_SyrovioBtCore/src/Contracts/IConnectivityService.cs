/*
 * Extends Plugin.Connectivity's IConnectivity with the IP address, a Wi-Fi check, the SSID and
 * opening network settings, and is disposable.
 */
using System;
using Plugin.Connectivity.Abstractions;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IConnectivityService : IConnectivity, IDisposable
    {
        string GetIPAddress();
        bool HasWifi();
        void OpenNetworkSettings();
        string GetSSID();
    }
}
