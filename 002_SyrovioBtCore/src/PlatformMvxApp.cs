/*
 * Sets up the MvvmCross application core. After the base setup it points the logger at the
 * container's `ILogger`, then registers Bluetooth, configuration, data-store and feature services,
 * most of them as lazy singletons. It then synchronously runs the database migrator and finally
 * sets the master-detail view model as the start. The migration happens after all registrations
 * and before the start registration, so a migration failure stops `Initialize` before any start is
 * set.
 */
namespace Syrovio.Bt.Core
{
    using Contracts;
    using Contracts.Persistence;
    using ControllerCommunication;
    using Events;
    using Helpers;
    using MvvmCross;
    using MvvmCross.ViewModels;
    using Persistence;
    using Plugin.BLE;
    using Prism.Events;
    using Services;
    using ViewModels;

    public class PlatformMvxApp : MvxApplication
    {
        /// <summary>
        /// `IoCConstruct` builds the migrator by resolving its constructor arguments (connection
        /// provider and file store) from the container. `Wait` blocks the calling thread until the
        /// check is done; a failure surfaces as an `AggregateException` that wraps the rethrown
        /// error.
        /// </summary>
        void DropObsoleteDatabaseIfNecessary()
        {
            var databaseMigrator = Mvx.IoCProvider.IoCConstruct<DatabaseMigrator>();
            databaseMigrator.DropObsoleteDatabaseIfNecessaryAsync().Wait();
        }

        public PlatformMvxApp()
        {
        }

        /// <summary>
        /// Registers the core's services (the platform setup has registered the host's: logger, dialogs, settings,
        /// database connection, file store ...), drops an obsolete database and makes the master-detail shell the app's start.
        /// The app head may replace the configuration loaders afterwards.
        /// </summary>
        public override void Initialize()
        {
            // The base initialisation runs first, before anything in this class is registered.
            base.Initialize();

            // The logger gets a factory lambda rather than an instance, so `ILogger` is resolved
            // from the container when the lambda is invoked, not at this line.
            Logger.Init(() => Mvx.IoCProvider.Resolve<ILogger>(), "SYROVIO");

            var ioc = Mvx.IoCProvider;
            // Lazy registrations create their instance on the first resolve and return that same
            // instance afterwards; this one is registered under the type that the lambda returns.
            ioc.LazyConstructAndRegisterSingleton(() => CrossBluetoothLE.Current);
            // Registered eagerly, so a single `EventAggregator` exists from this point on.
            ioc.RegisterSingleton<IEventAggregator>(new EventAggregator());
            // `RegisterType`, unlike the singletons around it, gives a new
            // `EventAggregatorComponent` on each resolve.
            ioc.RegisterType<IEventAggregatorComponent, EventAggregatorComponent>();
            ioc.LazyConstructAndRegisterSingleton<IBleCommandQueue>(() => new BleCommandQueue());
            ioc.LazyConstructAndRegisterSingleton<IBluetoothService, BluetoothService>();
            ioc.LazyConstructAndRegisterSingleton<IBleControllerFactory, BleControllerFactory>();
            ioc.LazyConstructAndRegisterSingleton<IBleControllerManager, BleControllerManager>();

            // Configuration loaders and services are registered here as lazy singletons; a later
            // registration for the same interface replaces these.
            ioc.LazyConstructAndRegisterSingleton<IAppConfigurationLoaderService, AppConfigurationLoaderService>();
            ioc.LazyConstructAndRegisterSingleton<IControllersFeaturesLoaderService, ControllersFeaturesLoaderService>();
            ioc.LazyConstructAndRegisterSingleton<IAppConfigurationService, AppConfigurationService>();
            ioc.LazyConstructAndRegisterSingleton<IAppSettingsService, AppSettingsService>();
            ioc.LazyConstructAndRegisterSingleton<IUserService, UserService>();
            ioc.LazyConstructAndRegisterSingleton<ILocalizationService, LocalizationService>();

            ioc.LazyConstructAndRegisterSingleton<IKnownControllersDataStore, KnownControllersDataStore>();
            ioc.LazyConstructAndRegisterSingleton<IConfigurationDataStore, ConfigurationDataStore>();
            ioc.LazyConstructAndRegisterSingleton<IProjectDataStore, ProjectDataStore>();
            ioc.LazyConstructAndRegisterSingleton<ICommissioningDataStore, CommissioningDataStore>();
            ioc.LazyConstructAndRegisterSingleton<ICurrentCommissioningDataStore, CurrentCommissioningDataStore>();
            ioc.LazyConstructAndRegisterSingleton<ISceneDataStore, SceneDataStore>();
            ioc.LazyConstructAndRegisterSingleton<ISceneGroupcastDataStore, SceneGroupcastDataStore>();

            ioc.LazyConstructAndRegisterSingleton<IFileLoaderService, FileLoaderService>();
            ioc.LazyConstructAndRegisterSingleton<IFirmwareUpdateService, FirmwareUpdateService>();
            ioc.LazyConstructAndRegisterSingleton<IImportService, ImportService>();
            ioc.LazyConstructAndRegisterSingleton<ICommissioningService, CommissioningService>();
            ioc.LazyConstructAndRegisterSingleton<IControllerErrorService, ControllerErrorService>();
            ioc.LazyConstructAndRegisterSingleton<ILightingControlService, LightingControlService>();
            ioc.LazyConstructAndRegisterSingleton<IPlatformSpecificCalls, PlatformSpecificCalls>();

            // Runs only after every registration above, and the migrator needs its connection
            // provider and file store from the container at this point.
            DropObsoleteDatabaseIfNecessary();

            RegisterAppStart<MasterDetailViewModel>();
        }
    }
}
