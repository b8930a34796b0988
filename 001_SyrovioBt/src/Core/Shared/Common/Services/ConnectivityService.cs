/*
 * Answers Wi-Fi questions by combining the connectivity plugin's state with the Android
 * WifiManager's current connection info, and opens the system Wi-Fi settings screen.
 */
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Syrovio.Bt.Core.Contracts;
using Plugin.Connectivity;
using System.Linq;
using System.Net;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class ConnectivityService : ConnectivityImplementation, IConnectivityService
    {
        public bool HasWifi() => IsConnected && ConnectionTypes.Contains(Plugin.Connectivity.Abstractions.ConnectionType.WiFi);

        public string GetIPAddress()
        {
            var ipAddress = GetConnectionInfo()?.IpAddress;
            // Android packs the IPv4 address into an int with the first octet in the low byte, the
            // order IPAddress expects, so 0x0100A8C0 gives 192.168.0.1. The uint cast stops
            // negative ints from sign-extending. With no connection info the result is empty.
            return ipAddress.HasValue ? new IPAddress((uint)ipAddress.Value).ToString() : string.Empty;
        }

        /// <summary>
        /// Android reports the SSID wrapped in quotes, so they are stripped. With no connection
        /// info the result is empty.
        /// </summary>
        public string GetSSID() => GetConnectionInfo()?.SSID.Replace("\"", string.Empty) ?? string.Empty;

        public void OpenNetworkSettings()
        {
            var intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            // NewTask is required because the activity is started from the application context,
            // not from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        private static WifiInfo GetConnectionInfo() => ((WifiManager)Application.Context.GetSystemService(Context.WifiService))?.ConnectionInfo;
    }
}
