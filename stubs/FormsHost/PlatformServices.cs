// Stand-in for the Android Xamarin.Forms platform services (what Forms.Init puts in Device.PlatformServices): main
// thread, timers, named font sizes, hashes, streams, app storage. Nothing is drawn: sizes are fixed numbers.
using ConsoleHost;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// Forms' main-thread work, timer callbacks and animation ticks are all posted onto the one
    /// main loop given at construction, so they run on the thread that runs the screen; app storage
    /// resolves to the host's data folder.
    /// </summary>
    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly MainLoop _loop;

        public PlatformServices(MainLoop loop)
        {
            this._loop = loop;
        }

        public bool IsInvokeRequired => !this._loop.IsMainThread;

        /// <summary>
        /// Always light, where the Android platform follows the system's dark mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => this._loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(this._loop);

        public Assembly[] GetAssemblies()
        {
            // The platform hands Forms the app's assemblies: those loaded, and those the start program references.
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                foreach (var name in entry.GetReferencedAssemblies())
                {
                    try { Assembly.Load(name); }
                    catch (Exception) { }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input) => this.GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Host.DataFolder);

        /// <summary>
        /// Only prints the address, where Android opens it with a view intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Screen.Note("open " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => this._loop.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, activity: false));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Screen.Quit();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(40, 20));

        /// <summary>The animation clock: a 16 ms timer whose ticks run on the main loop (a running animation holds back input, see Screen).</summary>
        private sealed class LoopTicker : Ticker
        {
            private readonly MainLoop _loop;
            private Timer _timer;

            public LoopTicker(MainLoop loop)
            {
                this._loop = loop;
            }

            protected override void EnableTimer()
            {
                this._timer = new Timer(_ => this._loop.Post(() => this.SendSignals(), work: false), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                this._timer?.Dispose();
                this._timer = null;
            }
        }
    }
}
