/*
 * The start of Bt Control on this machine. On the phone the app starts as SplashScreen -> SplashScreenBase ->
 * Setup : DroidSetup (MvxFormsAndroidSetup<PlatformMvxApp, PlatformFormsApp>) -> MainActivity, which are Android
 * code and stay out of the build. This does what they do: Forms.Init and the dialogs (FormsHost.Host.Init), the
 * registrations of Setup and DroidSetup (with stand-ins from stubs/FormsHost.Bt where only Android code implements
 * the service), PlatformMvxApp's Initialize and PlatformFormsApp, then the app start; the text screen stands in for
 * the phone's screen until `quit` or the end of the input. A file named on the command line is opened with the app, as
 * MainActivity hands the import service a file the phone opens with it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FormsHost;
using FormsHost.Bt;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.File;
using MvvmCross.ViewModels;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Settings;
using Syrovio.Bt.Control.Shared.Services;
using Syrovio.Bt.Core;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Shared.Common.Services;
using Syrovio.Bt.Core.Shared.Services;
using Syrovio.Bt.Core.ViewPresenter;
using Syrovio.Bt.Shared.Services;

namespace Syrovio.Bt.Control
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host.Init();
            // The app's own folder is its working folder, as on the phone: the database (ConnectionProvider) goes to the
            // personal folder, which is the working folder where this machine has no documents folder.
            Directory.SetCurrentDirectory(Host.DataFolder);
            var setup = new Setup();
            setup.Initialize();
            Renderers.Register(setup.FormsApplication);
            Host.Post(() => Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync());
            // A file opened with the app: on the phone the intent MainActivity takes (StartupState), here the first argument.
            if (args.Length > 0)
                Host.Post(() => OpenFile(args[0]));
            // MainActivity.OnPause marks the app as in the background before Forms sends it to sleep.
            Screen.Pausing = () => Core.Syrovio.AppState = AppState.Suspended;
            Screen.Run(setup.FormsApplication);
            return 0;
        }

        /// <summary>
        /// Hands a file opened with the app to the import service by its extension, as MainActivity's HandleStartupIntents
        /// does on resume; a file of another kind, or a path that does not exist, is not taken.
        /// </summary>
        public static void OpenFile(string path)
        {
            var importService = Mvx.IoCProvider.Resolve<IImportService>();
            switch (File.Exists(path) ? Path.GetExtension(path) : null)
            {
                case ".osrambtprofile":
                    importService.ImportProfile(File.OpenRead(path));
                    break;
                case ".osrambtcontroller":
                    importService.ImportController(File.OpenRead(path));
                    break;
                case ".osrambtdb":
                    importService.ImportSyrovioBtDataBase(File.OpenRead(path));
                    break;
                case ".luxeyedb":
                    importService.ImportLuxEyeDataBase(File.OpenRead(path));
                    break;
            }
        }
    }

    /// <summary>
    /// 001's Setup and 003's DroidSetup in one: the Control app's registrations over the platform's.
    /// </summary>
    public class Setup : MvxFormsSetup<PlatformMvxApp, PlatformFormsApp>
    {
        private readonly AppType _appType = AppType.Control;

        private IMvxLog Log { get; set; }

        public Setup()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Log?.Error("UnhandledException: " + e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (sender, e) => Log?.Error($"UnobservedTaskException: {e.Exception}");
        }

        protected override IMvxLogProvider CreateLogProvider() => new LogcatLogProvider();

        protected override void InitializeLoggingServices()
        {
            base.InitializeLoggingServices();
            Log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<MvxSetup>();
        }

        protected override IMvxFormsPagePresenter CreateFormsPagePresenter(IMvxFormsViewPresenter viewPresenter)
        {
            var presenter = new ViewPresenter(viewPresenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsPagePresenter>(presenter);
            Mvx.IoCProvider.RegisterSingleton<MasterDetailViewPresenter>(presenter);
            return presenter;
        }

        protected override IMvxIoCProvider InitializeIoC()
        {
            var ioc = base.InitializeIoC();

            // MvvmCross plugins (File, Email) of the phone
            var fileStore = new FileStore();
            ioc.RegisterSingleton<IMvxFileStore>(fileStore);
            ioc.RegisterSingleton<IMvxFileStoreAsync>(fileStore);
            ioc.RegisterSingleton<IMvxComposeEmailTask>(new ComposeEmailTask());

            ioc.LazyConstructAndRegisterSingleton(() => UserDialogs.Instance);
            ioc.LazyConstructAndRegisterSingleton(() => CrossSettings.Current);
            ioc.LazyConstructAndRegisterSingleton(() => CrossGeolocator.Current);
            ioc.LazyConstructAndRegisterSingleton(() => CrossConnectivity.Current);

            var androidUtils = new AndroidUtils();
            ioc.RegisterSingleton<IAndroidUtils>(androidUtils);
            ioc.RegisterSingleton<ISystemUtils>(androidUtils);
            ioc.LazyConstructAndRegisterSingleton<ILocationService, LocationService>();
            ioc.LazyConstructAndRegisterSingleton<ILocalNotificationService, LocalNotificationService>();
            ioc.LazyConstructAndRegisterSingleton<IShareService, ShareService>();
            ioc.LazyConstructAndRegisterSingleton<TabGestureService, TabGestureService>();
            ioc.LazyConstructAndRegisterSingleton<ILogger, DebugLogger>();
            ioc.LazyConstructAndRegisterSingleton<IConnectionProvider, ConnectionProvider>();
            ioc.LazyConstructAndRegisterSingleton<ICryptographyService, CryptographyService>();
            ioc.LazyConstructAndRegisterSingleton<ILocalizationInfo, LocalizationInfo>();
            ioc.LazyConstructAndRegisterSingleton<ILuxEyeFileStoreAsync, LuxEyeFileStoreAsync>();

            ioc.LazyConstructAndRegisterSingleton<IAppInfo>(() => new AppInfo(_appType));
            return ioc;
        }

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            Mvx.IoCProvider.RegisterSingleton<Plugin.BLE.Abstractions.Contracts.IBluetoothLE>(new BluetoothRadio());
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppConfigurationLoaderService, AppConfigurationLoaderFromClassFileService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IControllersFeaturesLoaderService, ControllersFeaturesLoaderFromClassFileService>();
        }
    }
}
