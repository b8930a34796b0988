/*
 * Extends the connectivity plugin implementation with Wi-Fi helpers that read the current WifiInfo
 * from the system WifiManager, and can open the system Wi-Fi settings screen.
 */
using System.Linq;
using Syrovio.Bt.Core.Contracts;
using System.Net;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Android.Net.Wifi;
using Android.App;
using Android.Content;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class ConnectivityService : ConnectivityImplementation, IConnectivityService
    {
        public bool HasWifi()
        {
            return IsConnected && ConnectionTypes.Contains(ConnectionType.WiFi);
        }

        public string GetIPAddress()
        {
            var wifi = GetConnectionInfo()?.IpAddress;
            return wifi == null ? string.Empty : new IPAddress(unchecked((uint)wifi.Value)).ToString();
        }

        public string GetSSID()
        {
            return GetConnectionInfo()?.SSID.Replace("\"", string.Empty) ?? string.Empty;
        }

        public void OpenNetworkSettings()
        {
            var intent = new Intent("android.settings.WIFI_SETTINGS");
            // NewTask is needed because the activity is started from the application context, not
            // from an Activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        private static WifiInfo GetConnectionInfo()
        {
            var wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            return wifiManager?.ConnectionInfo;
        }
    }
}
