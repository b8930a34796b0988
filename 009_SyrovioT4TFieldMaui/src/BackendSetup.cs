/*
 * Registers each backend service, data object and feature as a lazily built singleton in
 * MvvmCross' container and adds an app-container singleton that resolves from it. Registration
 * builds nothing: each object is constructed on its first resolve from either container, with
 * MvvmCross injecting its constructor arguments. A dependency therefore only has to be registered
 * before that first resolve, not before the service that needs it. Features take a second path:
 * their app registration first asks for the feature manager and then reads the feature from
 * MvvmCross. Backend messages go out through both the MvvmCross hub and WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Syrovio.TFTBackend.BluetoothService;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.CompressionService;
using Syrovio.TFTBackend.CompressionService.Contracts;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.CryptographyService;
using Syrovio.TFTBackend.CryptographyService.Contracts;
using Syrovio.TFTBackend.DatabaseService;
using Syrovio.TFTBackend.DatabaseService.Contracts;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Data;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.FileService;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.ImportService.Contracts;
using Syrovio.TFTBackend.InitalizeDatabaseService;
using Syrovio.TFTBackend.InitalizeDatabaseService.Contracts;
using Syrovio.TFTBackend.KeyService;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.LocationService;
using Syrovio.TFTBackend.LocationService.Contracts;
using Syrovio.TFTBackend.Nfc2.Tag.Services;
using Syrovio.TFTBackend.Nfc2.Tag.Services.Contracts;
using Syrovio.TFTBackend.NfcService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.PasswordService;
using Syrovio.TFTBackend.PasswordService.Contracts;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using Syrovio.TFTBackend.ProgrammingService;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.RestService;
using Syrovio.TFTBackend.RestService.Contracts;
using Syrovio.T4TFieldBackend;

namespace Syrovio.T4TField.Maui
{
    /// <summary>
    /// Registers the backend's services, data and features. The backend resolves its own services
    /// through MvvmCross' container (FeatureManager creates and registers the features there), so
    /// each service is registered there once and the app's container hands out that same instance;
    /// the NFC communication the app registers is handed to the backend the other way round.
    /// </summary>
    public static class BackendSetup
    {
        public static void ConfigureBackendServices(MauiAppBuilder builder)
        {
            var services = builder.Services;

            // platform and plug-in services the backend builds on
            Add<IMvxMessenger, AppMessenger>(services);
            Add<ISettings>(services, () => CrossSettings.Current);
            Add<IBluetoothLE>(services, () => CrossBluetoothLE.Current);
            Add<IResponseQueue, ResponseQueue>(services);
            // Only MvvmCross gets this registration. Its factory defers to IoCProvider, so the
            // backend's INfcCommunication is whatever the app registered, looked up on first use
            // and not at registration.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<INfcCommunication>(() => IoCProvider.Resolve<INfcCommunication>());

            // storage
            Add<IConnectionProvider>(services, () => new ConnectionProvider());
            Add<IDatabaseVersionDataStore, DatabaseVersionDataStore>(services);
            Add<IInitalizeDatabaseService, InitalizeDatabaseService>(services);
            Add<IConfigurationDataStore, ConfigurationDataStore>(services);
            Add<IPasswordService, PasswordService>(services);
            Add<IPersistenceService, PersistenceService>(services);
            Add<IFileService, FileService>(services);

            // services
            Add<IConfigurationService, ConfigurationService>(services);
            Add<IMasterAndServiceKeyData, MasterAndServiceKeyData>(services);
            Add<IKeyService, KeyService>(services);
            Add<ICompressionService, CompressionService>(services);
            Add<ICryptographyService, CryptographyService>(services);
            Add<IImportService, TFTBackend.ImportService.ImportService>(services);
            // TInterface is inferred as Lazy<IImportService>, so one Lazy is made. Reading its
            // Value resolves the import service from MvvmCross the first time, which returns the
            // singleton registered on the line above without building it early.
            Add(services, () => new Lazy<IImportService>(() => Mvx.IoCProvider.Resolve<IImportService>()));
            Add<IRestService, RestService>(services);
            Add<ILocationService, GeoLocationService>(services);
            Add<IProgrammingService, ProgrammingService>(services);
            Add<ICurrentTimeService, CurrentTimeService>(services);
            Add<IGetRandomByteService, GetRandomByteService>(services);
            Add<IExtNfcReader, NfcReader>(services);
            // Its factory resolves IExtNfcReader, so both interfaces give the one NfcReader
            // instance.
            Add<INfcReader>(services, () => Mvx.IoCProvider.Resolve<IExtNfcReader>());
            // Must be in both containers, because AddFeature below resolves it from the app
            // container before it reads any feature.
            Add<IFeatureManager, FeatureManager>(services);

            // data of the configuration that was read
            Add<IDimmingModeData, DimmingModeData>(services);
            Add<IOperatingCurrentData, OperatingCurrentData>(services);
            Add<IOperatingModeData, OperatingModeData>(services);
            Add<IDaliPropertyData, DaliPropertyData>(services);

            // features of the configuration that was read, created by the FeatureManager
            AddFeature<IAstroDimFeature>(services);
            AddFeature<IConstantLumenFeature>(services);
            AddFeature<ICorridorFeature>(services);
            AddFeature<IDexalPSUFeature>(services);
            AddFeature<IDimToDarkFeature>(services);
            AddFeature<IDriverGuardFeature>(services);
            AddFeature<IEmergencyModeFeature>(services);
            AddFeature<IEndOfLifeFeature>(services);
            AddFeature<ILampOperatingTimeFeature>(services);
            AddFeature<ILuminaireInfoFeature>(services);
            AddFeature<IMainsDimFeature>(services);
            AddFeature<IMonitoringDataFeature>(services);
            AddFeature<IOperatingCurrentFeature>(services);
            AddFeature<IPowerOnDelayFeature>(services);
            AddFeature<IPresenceDetectionFeature>(services);
            AddFeature<ISoftSwitchOffFeature>(services);
            AddFeature<IStepDimFeature>(services);
            AddFeature<IThermalProtectionFeature>(services);
            AddFeature<ITouchDimFeature>(services);
            AddFeature<ITuningFactorFeature>(services);
        }

        /// <summary>
        /// MvvmCross builds TImplementation once, with constructor injection, on its first resolve.
        /// The app container's factory caches its first result, and MvvmCross returns the same
        /// singleton each time, so both containers stay on one instance whichever of them asks
        /// first.
        /// </summary>
        private static void Add<TInterface, TImplementation>(IServiceCollection services)
            where TInterface : class
            where TImplementation : class, TInterface
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TImplementation>();
            services.AddSingleton(_ => Mvx.IoCProvider.Resolve<TInterface>());
        }

        /// <summary>
        /// The same pairing for objects that need a factory, such as a plug-in's Current or a Lazy.
        /// create runs once, on the first MvvmCross resolve.
        /// </summary>
        private static void Add<TInterface>(IServiceCollection services, Func<TInterface> create)
            where TInterface : class
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(create);
            services.AddSingleton(_ => Mvx.IoCProvider.Resolve<TInterface>());
        }

        private static void AddFeature<TFeature>(IServiceCollection services)
            where TFeature : class
        {
            services.AddSingleton(sp =>
            {
                // The result is discarded: resolving the feature manager only forces it to be
                // built, which registers the features in MvvmCross. Without this call, reading a
                // feature before anything had asked for the manager would find no registration.
                sp.GetRequiredService<IFeatureManager>();
                return Mvx.IoCProvider.Resolve<TFeature>();
            });
        }

        /// <summary>
        /// The backend's messenger. The app's pages listen on WeakReferenceMessenger, so each message the backend
        /// publishes reaches them there too.
        /// </summary>
        private sealed class AppMessenger : IMvxMessenger
        {
            /// <summary>
            /// Holds the MvvmCross subscriptions; Subscribe and Unsubscribe touch only this hub.
            /// </summary>
            private readonly MvxMessengerHub _hub = new MvxMessengerHub();

            public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage => _hub.Subscribe(deliveryAction);

            public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage => _hub.Unsubscribe<TMessage>(subscriptionToken);

            public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
            {
                _hub.Publish(message);
                // The same message object goes to hub subscribers first, then to
                // WeakReferenceMessenger. It is sent as TMessage, so a recipient gets it when it
                // registered for the type the backend published with.
                WeakReferenceMessenger.Default.Send(message);
            }
        }
    }
}
