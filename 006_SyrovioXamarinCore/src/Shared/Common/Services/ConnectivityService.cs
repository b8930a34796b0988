/*
 * Extends the Connectivity plugin's implementation with Wi-Fi details read from the Android
 * WifiManager. GetIPAddress and GetSSID return an empty string when no manager or connection info
 * is available.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Syrovio.Xamarin.Core.Common.Contracts;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace Syrovio.Xamarin.Core.Shared.Common.Services
{
    public class ConnectivityService : ConnectivityImplementation, IConnectivityService
    {
        public bool HasWifi()
        {
            return IsConnected && ConnectionTypes.Contains(ConnectionType.WiFi);
        }

        public string GetIPAddress()
        {
            int? ipAddress = GetConnectionInfo()?.IpAddress;
            if (ipAddress != null)
                return new System.Net.IPAddress((long)(uint)ipAddress.Value).ToString();
            return string.Empty;
        }

        public string GetSSID()
        {
            // Android reports the SSID wrapped in double quotes, which are stripped here.
            return GetConnectionInfo()?.SSID.Replace("\"", string.Empty) ?? string.Empty;
        }

        public void OpenNetworkSettings()
        {
            var intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            // NewTask is required because the activity is started from the application context,
            // not from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }

        private static WifiInfo GetConnectionInfo()
        {
            var wifiManager = (WifiManager)Application.Context.GetSystemService(Service.WifiService);
            return wifiManager?.ConnectionInfo;
        }
    }
}
