// Stand-in for the Android services MAUI Essentials reaches (ILauncher, IBrowser, IEmail, IShare, IConnectivity,
// IGeolocation, IFilePicker): there is no browser, mail program or share sheet here, so what they are given is printed;
// the network is this machine's (as Plugin.Connectivity sees it); there is no GPS, so no location is found (null, as on
// a phone without a fix); the file picker asks for the path of the file on the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Plugin.Connectivity;

namespace MauiHost
{
    internal sealed class OsServices : ILauncher, IBrowser, IEmail, IShare, Microsoft.Maui.Networking.IConnectivity, IGeolocation, IFilePicker
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            Screen.Note("open " + uri);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            Screen.Note("open file " + request.File?.FullPath);
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => this.OpenAsync(uri);

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => this.OpenAsync(uri);

        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage message)
        {
            Screen.Note($"e-mail to {string.Join(", ", message?.To ?? new List<string>())}: {message?.Subject}\n{message?.Body}"
                + string.Concat((message?.Attachments ?? new List<EmailAttachment>()).Select(a => "\nattached: " + a.FullPath)));
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareTextRequest request)
        {
            Screen.Note($"share {request.Title}: {request.Text} {request.Uri}");
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            Screen.Note($"share {request.Title}: {request.File?.FullPath}");
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareMultipleFilesRequest request)
        {
            Screen.Note($"share {request.Title}: {string.Join(", ", request.Files.Select(f => f.FullPath))}");
            return Task.CompletedTask;
        }

        /// <summary>This machine's network interfaces that are up: Wi-Fi, else Ethernet.</summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi : ConnectionProfile.Ethernet)
            .Distinct()
            .ToList();

        public NetworkAccess NetworkAccess => CrossConnectivity.Current.IsConnected ? NetworkAccess.Internet : NetworkAccess.None;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add { }
            remove { }
        }

        public bool IsListeningForeground => false;

        public bool IsEnabled => false;

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult<Location>(null);

        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult<Location>(null);

        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);

        public void StopListeningForeground()
        {
        }

        /// <summary>The phone's file picker: the path of the file is typed on the screen; cancelled, no file.</summary>
        public async Task<FileResult> PickAsync(PickOptions options = null)
        {
            while (true)
            {
                var path = await HostServices.Ask(options?.PickerTitle ?? "Choose a file", "the file's path", new[] { "Open", "Cancel" }, 1, true,
                    (index, text) => index == 0 ? text ?? string.Empty : null);
                if (path == null || File.Exists(path))
                    return path == null ? null : new FileResult(Path.GetFullPath(path));
                Screen.Note("no such file: " + path);
            }
        }

        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var file = await this.PickAsync(options);
            return file == null ? Enumerable.Empty<FileResult>() : new[] { file };
        }

        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed
        {
            add { }
            remove { }
        }
    }
}
