/*
 * Configures MvvmCross startup on Android for a concrete app that supplies its AppType. A static
 * constructor attaches process-wide handlers for unhandled and unobserved task exceptions, and
 * those handlers only log through Mvx.Error. The overrides supply the app, the debug trace and the
 * view presenter. InitializeIoC fills the container with platform and shared services, most of
 * them as lazy singletons whose factories run on first resolve.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Droid.Services;
using Syrovio.Xamarin.Core.Droid.ViewPresenter;
using Syrovio.Xamarin.Core.Shared.Common.Services;
using Syrovio.Xamarin.Core.Shared.Services;
using Syrovio.Xamarin.Core.ViewPresenter;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Syrovio.Xamarin.Core.Droid
{
    //Entry point for any app type
    public abstract class DroidSetup : MvxAndroidSetup
    {
        private readonly AppType _appType;

        /// <summary>
        /// Runs once before the type is first used, so the handlers are attached once per process
        /// however many setups are created.
        /// </summary>
        static DroidSetup()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;                       
            //This will be called if some code using Tasks  throws an unobserved exception
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }
        
        static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and need not be an Exception, so plain ToString
            // is the fallback.
            Mvx.Error("UnhandledException: {0}", (e.ExceptionObject as Exception)?.ToString() ?? e.ExceptionObject.ToString());
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Mvx.Error("UnobservedTaskException: {0}", e.Exception);
        }        

        protected DroidSetup(Context applicationContext, AppType appType) : base(applicationContext)
        {
            // Read later by the IAppInfo factory in InitializeIoC, and only when that interface is
            // first resolved.
            _appType = appType;
        }

        public static bool IsEmulator()
        {
            var buildFingerprint = Android.OS.Build.Fingerprint;
            // A fingerprint such as "generic/sdk/..." matches, while a device fingerprint
            // containing neither substring gives false.
            return buildFingerprint.Contains("vbox") || buildFingerprint.Contains("generic");
        }

        protected override IMvxApplication CreateApp()
        {
            return new SyrovioMvxApp();
        }

        protected override IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new SyrovioMvxFromsViewPresenter();
            // The one presenter is registered under both types, so resolving either yields this
            // instance and shares its state.
            Mvx.RegisterSingleton<MasterDetailViewPresenter>(presenter);
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            return presenter;
        }

        protected override void InitializeIoC()
        {
            // Must run first so the container exists before the registrations below.
            base.InitializeIoC();

            // Each plugin's Current is read only on first resolve, and later resolves reuse that
            // result.
            Mvx.LazyConstructAndRegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
            Mvx.LazyConstructAndRegisterSingleton<ISettings>(() => CrossSettings.Current);
            Mvx.LazyConstructAndRegisterSingleton<IGeolocator>(() => CrossGeolocator.Current);
            Mvx.LazyConstructAndRegisterSingleton<IConnectivity>(() => CrossConnectivity.Current);
            
            var androidUtils = new AndroidUtils();
            // The same instance backs both IAndroidUtils and ISystemUtils.
            Mvx.RegisterSingleton<IAndroidUtils>(androidUtils);
            Mvx.RegisterSingleton<ISystemUtils>(androidUtils);            
            
            Mvx.LazyConstructAndRegisterSingleton<IAppInfo>(() => new Shared.Common.Services.AppInfo(_appType));            
            Mvx.LazyConstructAndRegisterSingleton<ILocationService, LocationService>();            
            Mvx.LazyConstructAndRegisterSingleton<ILocalNotificationService, LocalNotificationService>();            
            Mvx.LazyConstructAndRegisterSingleton<IShareService, ShareService>();            
            // Registered under its concrete type, so it is resolved as TabGestureService rather
            // than through an interface.
            Mvx.LazyConstructAndRegisterSingleton<TabGestureService, TabGestureService>();            
            Mvx.LazyConstructAndRegisterSingleton<ILogger, DebugLogger>();            
            Mvx.LazyConstructAndRegisterSingleton<IConnectionProvider, ConnectionProvider>();            
            Mvx.LazyConstructAndRegisterSingleton<ICryptographyService, CryptographyService>();            
            Mvx.LazyConstructAndRegisterSingleton<ILocalizationInfo, LocalizationInfo>();            
            Mvx.LazyConstructAndRegisterSingleton<ILuxeyeFileStoreAsync, LuxeyeFileStoreAsync>();
        }

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();          
            
            IsEmulator();
        }
    }
}
