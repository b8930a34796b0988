/*
 * The start of T4TField on this machine. On the phone the app starts in MainApplication.OnCreate (Android code, out
 * of the build). This does what it does: the phone's platform (MauiHost.Host.Init), the version check on the
 * preferences, then MauiProgram.CreateMauiApp with the platform's registrations (stand-ins in Platforms/Host and the
 * host's NFC reader where only Android code implements the service); the text screen stands in for the phone's
 * screen and shows the App's main page until `quit` or the end of the input. A file named on the command line is
 * opened with the app, as the phone hands the import service a file it opens with the app.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using MauiHost;
using MauiHost.Nfc;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Plugin.File;
using Syrovio.T4TField.Maui.Platforms;
using Syrovio.T4TField.Maui.Services;
using Syrovio.TFTBackend.ImportService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.T4TFieldBackend;

namespace Syrovio.T4TField.Maui
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.Init();
            // the phone's camera: its frames come from the image file the setting T4T_CAMERA_IMAGE names
            Camera.MAUI.CameraView.FrameFile = Environment.GetEnvironmentVariable("T4T_CAMERA_IMAGE");
            // the phone's log (logcat): the backend's trace goes to logcat.txt in the data folder
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Path.Combine(Host.DataFolder, "logcat.txt")));
            System.Diagnostics.Trace.AutoFlush = true;
            var mauiApp = Start(new MobileNfcReader());
            // A file opened with the app: on the phone the file the app is opened with, here the first argument.
            if (args.Length > 0)
                OpenFile(args[0]);
            Screen.Run(mauiApp);
            return 0;
        }

        /// <summary>
        /// MainApplication's OnCreate and CreateMauiApp; the phone's NFC reader becomes the reader the app talks to.
        /// </summary>
        public static MauiApp Start(MobileNfcReader nfc)
        {
            var newVersionCode = AppInfo.VersionString;
            var oldVersionCode = Preferences.Default.Get("app_version_code", "", null);
            if (!oldVersionCode.Equals(newVersionCode))
            {
                Preferences.Default.Clear();
                Preferences.Default.Set("app_version_code", newVersionCode);
            }

            // the MvvmCross plug-ins of the phone the backend's FileService is built with
            var fileStore = new FileStore();
            Mvx.IoCProvider.RegisterSingleton<IMvxFileStore>(fileStore);
            Mvx.IoCProvider.RegisterSingleton<IMvxResourceLoader>(fileStore);

            var mauiApp = MauiProgram.CreateMauiApp(builder => RegisterServices(builder, nfc));

            // MauiProgram starts the proxy on the Bluetooth reader; the phone's own reader is the default one here, as
            // IInfoUtils tells, and the proxy must hold it before the pages hook their handlers on it.
            IoCProvider.Resolve<ComunicationProxy>().SetImplementation(nfc);
            // MainFlyoutPage hands the Bluetooth reader to the proxy when it is chosen; the phone's reader, chosen again
            // on the home page, goes back into it here.
            WeakReferenceMessenger.Default.Register<OnNfcReaderChangedEvent>(nfc, (r, m) =>
            {
                if (m.ReaderTypeSelected == NfcReaderType.Mobile)
                {
                    IoCProvider.Resolve<ComunicationProxy>().SetImplementation(nfc);
                }
            });

            Screen.Popups = () => Popup.OpenPopups;
            Screen.PopupBack = view =>
            {
                if (view is Popup popup && popup.CanBeDismissedByTappingOutsideOfPopup)
                {
                    popup.Close();
                }
            };
            return mauiApp;
        }

        /// <summary>
        /// Hands a file opened with the app to the import service: a production configuration (.osrtup) is stored and
        /// listed under "Open".
        /// </summary>
        public static Task<bool> OpenFile(string path)
        {
            return IoCProvider.Resolve<IImportService>().Import(Path.GetFileName(path), new MemoryStream(File.ReadAllBytes(path)));
        }

        private static void RegisterServices(MauiAppBuilder builder, MobileNfcReader nfc)
        {
            // One instance serves both interfaces, so either one resolves to the same object.
            var androidUtils = new AndroidUtils();

            builder.Services.AddSingleton<IAndroidUtils>(androidUtils);
            builder.Services.AddSingleton<ISystemUtils>(androidUtils);
            builder.Services.AddSingleton<TabGestureService, TabGestureService>();

            // MauiProgram's Android-only registrations
            builder.Services.AddSingleton<IMobileNfcReader>(nfc);
            builder.Services.AddSingleton<IInfoUtils>(new InfoUtils());
            builder.Services.AddSingleton<ILocalizationInfo, LocalizationInfo>();
        }
    }
}
