/*
 * Configures the Android side of the MvvmCross/Xamarin.Forms app. The constructor hooks global
 * handlers for unhandled and unobserved task exceptions. The setup overrides then fill the IoC
 * container with plugin singletons and platform services, and install a custom page presenter. The
 * exception handlers write to the MvvmCross log once InitializeLoggingServices has created it, and
 * to the console before that.
 */
using Android.Content;
using MvvmCross.Forms.Platforms.Android.Core;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Settings;
using MvvmCross.Logging;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Forms.Presenters;
using Syrovio.Bt.Core.Droid.Services;
using Syrovio.Bt.Core.Droid.ViewPresenter;
using Syrovio.Bt.Core.Shared.Common.Services;
using Syrovio.Bt.Core.Shared.Services;
using Syrovio.Bt.Core;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Droid;
using MvvmCross.IoC;
using System;
using System.Threading.Tasks;
using Android.OS;
using Syrovio.Bt.Core.Helpers;

namespace Syrovio.Bt.Core.Droid
{
    public class DroidSetup : MvxFormsAndroidSetup<PlatformMvxApp, PlatformFormsApp>
    {
        /// <summary>
        /// Stays null until InitializeLogger runs, so both exception handlers check it and fall
        /// back to Console.WriteLine.
        /// </summary>
        private IMvxLog Log { get; set; }

        /// <summary>
        /// The handlers are attached in the constructor, before any setup step runs, so failures
        /// during setup are also reported.
        /// </summary>
        public DroidSetup()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            // ExceptionObject need not be an Exception, so when the cast gives null the raw
            // object's ToString is logged instead.
            var message = "UnhandledException: " + (exception?.ToString() ?? e.ExceptionObject?.ToString());
            if (Log != null) Log.Error(message); else Console.WriteLine(message);
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            var exception = e.Exception;
            var message = $"UnobservedTaskException: {exception}";
            // The handler only logs; it never calls SetObserved, so the runtime's default policy
            // for unobserved exceptions still applies.
            if (Log != null) Log.Error(message); else Console.WriteLine(message);
        }

        protected override void InitializeLoggingServices()
        {
            base.InitializeLoggingServices();
            // This must follow the base call, because InitializeLogger resolves IMvxLogProvider,
            // which the base call registers.
            InitializeLogger();
        }

        protected override IMvxFormsPagePresenter CreateFormsPagePresenter(IMvxFormsViewPresenter viewPresenter)
        {
            // One presenter instance is registered under two service types, so page presentation
            // and master-detail navigation share the same object.
            var syrovioMvxFormsViewPresenter = new SyrovioMvxFormsViewPresenter(viewPresenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsPagePresenter>(syrovioMvxFormsViewPresenter);
            Mvx.IoCProvider.RegisterSingleton<global::Syrovio.Bt.Core.ViewPresenter.MasterDetailViewPresenter>(syrovioMvxFormsViewPresenter);
            return syrovioMvxFormsViewPresenter;
        }

        protected override IMvxIoCProvider InitializeIoC()
        {
            var ioc = base.InitializeIoC();

            // These lambdas run only on first resolve, so each plugin's Current is not touched
            // until a consumer asks for it.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => UserDialogs.Instance);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => CrossSettings.Current);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => CrossGeolocator.Current);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(() => CrossConnectivity.Current);

            // A single AndroidUtils instance backs both IAndroidUtils and ISystemUtils.
            var androidUtils = new AndroidUtils();
            Mvx.IoCProvider.RegisterSingleton<IAndroidUtils>(androidUtils);
            Mvx.IoCProvider.RegisterSingleton<ISystemUtils>(androidUtils);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocationService, LocationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocalNotificationService, LocalNotificationService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IShareService, ShareService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<TabGestureService, TabGestureService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILogger, DebugLogger>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConnectionProvider, ConnectionProvider>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ICryptographyService, CryptographyService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocalizationInfo, LocalizationInfo>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILuxEyeFileStoreAsync, LuxEyeFileStoreAsync>();

            return ioc;
        }

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            IsEmulator();
        }

        /// <summary>
        /// Reports an emulator when the device build fingerprint contains "vbox" or "generic"; this
        /// is a substring test, so any fingerprint containing either word matches.
        /// </summary>
        public static bool IsEmulator()
        {
            var fingerPrint = Build.Fingerprint;
            return fingerPrint.Contains("vbox") || fingerPrint.Contains("generic");
        }

        private void InitializeLogger()
        {
            var mvxLogProviderType = Mvx.IoCProvider.Resolve<IMvxLogProvider>();
            // The logger is tagged with the MvxSetup type rather than DroidSetup.
            Log = mvxLogProviderType.GetLogFor<MvxSetup>();
        }
    }
}
