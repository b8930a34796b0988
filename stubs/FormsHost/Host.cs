// Stand-in for Xamarin.Forms' Android start (Forms.Init in the main activity): puts this machine's platform services,
// device info, system resources, alert handling and the dialogs of Acr.UserDialogs in place, and makes the calling thread the app's main thread.
using ConsoleHost;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    public static class Host
    {
        internal static MainLoop Loop => Screen.Input?.Loop;

        /// <summary>The app's private data folder: $SYROVIO_DATA, else a folder under the local application data.</summary>
        public static string DataFolder { get; private set; }

        /// <summary>
        /// Forms.Init for this machine. Call it once, on the thread that then calls <see cref="Screen.Run"/>: that thread
        /// becomes the main thread, and what is posted to it (BeginInvokeOnMainThread, await continuations) runs in Run.
        /// </summary>
        public static void Init()
        {
            if (Loop != null)
                return;
            DataFolder = AppFolder.Create("SyrovioBt");

            Screen.Input = new TextScreen();
            Device.PlatformServices = new PlatformServices(Loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            Dialogs.Subscribe();
        }

        /// <summary>Runs <paramref name="action"/> on the main loop (as Device.BeginInvokeOnMainThread does).</summary>
        public static void Post(Action action) => Loop.Post(action);

        /// <summary>A phone screen of 1080 x 1920 pixels at 420 dpi.</summary>
        private sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(1080 / this.ScalingFactor, 1920 / this.ScalingFactor);

            public override double ScalingFactor => 2.625;
        }

        /// <summary>The platform's system resources, which Application looks up: this machine adds none.</summary>
        private sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
