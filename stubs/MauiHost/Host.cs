// Stand-in for the Android start of a MAUI app (MauiApplication / MauiAppCompatActivity): the dispatcher, the
// Essentials services the platform gives, the dialogs of Acr.UserDialogs, and the calling thread made the main thread.
using ConsoleHost;
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MauiHost
{
    public static class Host
    {
        internal static MainLoop Loop => Screen.Input?.Loop;

        /// <summary>The app's private data folder: $SYROVIO_DATA, else a folder under the local application data.</summary>
        public static string DataFolder { get; private set; }

        /// <summary>
        /// Call it once, first, on the thread that then calls <see cref="Screen.Run"/>: that thread becomes the main
        /// thread, and what is dispatched to it (Dispatcher, MainThread, await continuations) runs in Run. Afterwards
        /// Preferences, AppInfo, DeviceInfo, FileSystem, Launcher, Browser, Email, Share, Connectivity, Geolocation, FilePicker,
        /// MainThread, Permissions (granted), FileResult.OpenReadAsync and Xamarin.Essentials' Connectivity.NetworkAccess work
        /// (statics and .Default/.Current alike), and UserDialogs.Instance is a <see cref="ConsoleUserDialogs"/>.
        /// </summary>
        public static void Init()
        {
            if (Loop != null)
                return;
            DataFolder = AppFolder.Create("T4TField");

            Screen.Input = new TextScreen();
            DispatcherProvider.SetCurrent(new Dispatcher(Loop));
            Internals.CallStatic(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => Loop.IsMainThread), new Action<Action>(action => Loop.Post(action)));

            var phone = new PhoneInfo();
            var os = new OsServices();
            Internals.CallStatic(typeof(Preferences), "SetDefault", new FilePreferences(DataFolder));
            Internals.CallStatic(typeof(AppInfo), "SetCurrent", phone);
            Internals.CallStatic(typeof(DeviceInfo), "SetCurrent", phone);
            Internals.CallStatic(typeof(FileSystem), "SetCurrent", phone);
            Internals.CallStatic(typeof(Launcher), "SetDefault", os);
            Internals.CallStatic(typeof(Browser), "SetDefault", os);
            Internals.CallStatic(typeof(Email), "SetDefault", os);
            Internals.CallStatic(typeof(Share), "SetDefault", os);
            Internals.CallStatic(typeof(Connectivity), "SetCurrent", os);
            Internals.CallStatic(typeof(Geolocation), "SetDefault", os);
            Internals.CallStatic(typeof(FilePicker), "SetDefault", os);
            PlatformPatches.Apply();
            // The phone's app carries MAUI's compatibility layouts (Microsoft.Maui.Controls.Compatibility, not served
            // here); what its UseMauiCompatibility turns on lets the Controls' own copies of them be built.
            Internals.CallStatic(typeof(Button).Assembly.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck"), "UseCompatibility");
        }
    }
}
