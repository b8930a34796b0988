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

namespace Syrovio.T4TField.Maui
{
    /// <summary>
    /// Registers the backend's services, data and features in the app's container, one instance
    /// of each, so that every view model shares the device that was read last.
    /// </summary>
    public static class BackendSetup
    {
        public static void ConfigureBackendServices(MauiAppBuilder builder)
        {
            var services = builder.Services;

            // platform and plug-in services the backend builds on
            services.AddSingleton<IMvxMessenger, MvxMessengerHub>();
            services.AddSingleton<ISettings>(_ => CrossSettings.Current);
            services.AddSingleton<IBluetoothLE>(_ => CrossBluetoothLE.Current);
            services.AddSingleton<IResponseQueue, ResponseQueue>();

            // storage
            services.AddSingleton<IConnectionProvider, ConnectionProvider>();
            services.AddSingleton<IDatabaseVersionDataStore, DatabaseVersionDataStore>();
            services.AddSingleton<IInitalizeDatabaseService, InitalizeDatabaseService>();
            services.AddSingleton<IConfigurationDataStore, ConfigurationDataStore>();
            services.AddSingleton<IPasswordService, PasswordService>();
            services.AddSingleton<IPersistenceService, PersistenceService>();
            services.AddSingleton<IFileService, FileService>();

            // services
            services.AddSingleton<IConfigurationService, ConfigurationService>();
            services.AddSingleton<IMasterAndServiceKeyData, MasterAndServiceKeyData>();
            services.AddSingleton<IKeyService, KeyService>();
            services.AddSingleton<ICompressionService, CompressionService>();
            services.AddSingleton<ICryptographyService, CryptographyService>();
            services.AddSingleton<IImportService, TFTBackend.ImportService.ImportService>();
            services.AddSingleton(sp => new Lazy<IImportService>(() => sp.GetRequiredService<IImportService>()));
            services.AddSingleton<IRestService, RestService>();
            services.AddSingleton<ILocationService, GeoLocationService>();
            services.AddSingleton<IProgrammingService, ProgrammingService>();
            services.AddSingleton<ICurrentTimeService, CurrentTimeService>();
            services.AddSingleton<IGetRandomByteService, GetRandomByteService>();
            services.AddSingleton<IExtNfcReader, NfcReader>();
            services.AddSingleton<IFeatureManager, FeatureManager>();

            // data of the configuration that was read
            services.AddSingleton<IDimmingModeData, DimmingModeData>();
            services.AddSingleton<IOperatingCurrentData, OperatingCurrentData>();
            services.AddSingleton<IOperatingModeData, OperatingModeData>();
            services.AddSingleton<IDaliPropertyData, DaliPropertyData>();

            // features of the configuration that was read
            services.AddSingleton<IAstroDimFeature, AstroDimFeature>();
            services.AddSingleton<IConstantLumenFeature, ConstantLumenFeature>();
            services.AddSingleton<ICorridorFeature, CorridorFeature>();
            services.AddSingleton<IDexalPSUFeature, DexalPSUFeature>();
            services.AddSingleton<IDimToDarkFeature, DimToDarkFeature>();
            services.AddSingleton<IDriverGuardFeature, DriverGuardFeature>();
            services.AddSingleton<IEmergencyModeFeature, EmergencyModeFeature>();
            services.AddSingleton<IEndOfLifeFeature, EndOfLifeFeature>();
            services.AddSingleton<ILampOperatingTimeFeature, LampOperatingTimeFeature>();
            services.AddSingleton<ILuminaireInfoFeature, LuminaireInfoFeature>();
            services.AddSingleton<IMainsDimFeature, MainsDimFeature>();
            services.AddSingleton<IMonitoringDataFeature, MonitoringDataFeature>();
            services.AddSingleton<IOperatingCurrentFeature, OperatingCurrentFeature>();
            services.AddSingleton<IPresenceDetectionFeature, PresenceDetectionFeature>();
            services.AddSingleton<ISoftSwitchOffFeature, SoftSwitchOffFeature>();
            services.AddSingleton<IStepDimFeature, StepDimFeature>();
            services.AddSingleton<IThermalProtectionFeature, ThermalProtectionFeature>();
            services.AddSingleton<ITouchDimFeature, TouchDimFeature>();
            services.AddSingleton<ITuningFactorFeature, TuningFactorFeature>();
        }
    }
}
