// Stand-in for the Android services MAUI Essentials reaches (ILauncher, IBrowser, IEmail, IShare, IConnectivity,
// IGeolocation): there is no browser, mail program or share sheet here, so what they are given is printed; the network
// is on; there is no GPS, so no location is found (null, as on a phone without a fix).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;

namespace MauiHost
{
    internal sealed class OsServices : ILauncher, IBrowser, IEmail, IShare, IConnectivity, IGeolocation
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

        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

        public NetworkAccess NetworkAccess => NetworkAccess.Internet;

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
