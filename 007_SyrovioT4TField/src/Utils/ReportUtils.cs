/*
 * Builds a readable report of a lighting driver's current configuration and turns it into two
 * outputs: flat title and key/value rows for display, and a CSV file in a reports folder.
 * GetReport reads each feature object from the MvvmCross container and returns ReportFeature
 * groups. Lock rows are gathered into a separate group that goes last. That list is then handed to
 * GetFlatReport or CreateCsv, so GetReport runs first and both outputs show feature state at that
 * moment. NFC3 interfaces change how constant-lumen steps are decoded and leave out the tuning
 * factor and lock groups.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Syrovio.T4TField.Contracts;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend.BackendService.Contracts;
using Syrovio.TFTBackend.BackendService.DataModel;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.KeyService.DataModel;
using MvvmCross;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syrovio.TFTBackend.DataModel.Helper;

namespace Syrovio.T4TField.Utils
{
    /// <summary>
    /// Reached only through Instance. The private constructor resolves every dependency once, so
    /// all report calls share the same feature objects and read whatever state they hold at call
    /// time.
    /// </summary>
    internal class ReportUtils
    {
        /// <summary>
        /// Created lazily by Instance and kept for the life of the process; nothing in this class
        /// resets it.
        /// </summary>
        private static ReportUtils _instance;
        /// <summary>
        /// Feature and data objects read by GetReport. Each is resolved once in the constructor and
        /// never replaced, so every report shows their values at call time, not at construction.
        /// </summary>
        private IAstroDimFeature _astroDimFeature;
        private IConstantLumenFeature _constantLumen;
        private IDaliPropertyData _daliPropertyData;
        private IDexalPSUFeature _dexalPSU;
        private IDriverGuardFeature _driverGuard;
        private IEmergencyModeFeature _emergencyMode;
        private IEndOfLifeFeature _endOfLife;
        private ILampOperatingTimeFeature _lampOperatingTime;
        private IMainsDimFeature _mainsDimFeature;
        private IOperatingCurrentFeature _operatingCurrentFeature;
        private IOperatingModeData _operatingModeData;
        private IPresenceDetectionFeature _presenceDetectionFeature;
        private IStepDimFeature _stepDimFeature;
        private IThermalProtectionFeature _thermalProtection;
        private ITuningFactorFeature _tuningFactorFeature;
        private IDimToDarkFeature _dimToDark;
        private ISoftSwitchOffFeature _softSwitchOff;
        private ITouchDimFeature _touchDim;
        private ICorridorFeature _corridor;
        /// <summary>
        /// Used by CreateCsv to build the target path, create the reports folder and copy the
        /// finished stream to disk.
        /// </summary>
        private IFileService _fileService;
        /// <summary>
        /// Supplies the downloads folder path under which CreateCsv places the reports folder.
        /// </summary>
        private IInfoUtils _infoUtils;
        /// <summary>
        /// Tells whether master and service passwords exist and maps a stored permission value to a
        /// ProtectionLock for the lock rows.
        /// </summary>
        private IKeyService _keyService;

        /// <summary>
        /// Resolves every dependency from the MvvmCross container in one pass. All of these types
        /// must already be registered when Instance is first read, and a later change of
        /// registration does not reach the existing instance.
        /// </summary>
        private ReportUtils()
        {
            _astroDimFeature = Mvx.IoCProvider.Resolve<IAstroDimFeature>();
            _constantLumen = Mvx.IoCProvider.Resolve<IConstantLumenFeature>();
            _daliPropertyData = Mvx.IoCProvider.Resolve<IDaliPropertyData>();
            _dexalPSU = Mvx.IoCProvider.Resolve<IDexalPSUFeature>();
            _dimToDark = Mvx.IoCProvider.Resolve<IDimToDarkFeature>();
            _driverGuard = Mvx.IoCProvider.Resolve<IDriverGuardFeature>();
            _emergencyMode = Mvx.IoCProvider.Resolve<IEmergencyModeFeature>();
            _endOfLife = Mvx.IoCProvider.Resolve<IEndOfLifeFeature>();
            _lampOperatingTime = Mvx.IoCProvider.Resolve<ILampOperatingTimeFeature>();
            _mainsDimFeature = Mvx.IoCProvider.Resolve<IMainsDimFeature>();
            _operatingCurrentFeature = Mvx.IoCProvider.Resolve<IOperatingCurrentFeature>();
            _operatingModeData = Mvx.IoCProvider.Resolve<IOperatingModeData>();
            _presenceDetectionFeature = Mvx.IoCProvider.Resolve<IPresenceDetectionFeature>();
            _softSwitchOff = Mvx.IoCProvider.Resolve<ISoftSwitchOffFeature>();
            _stepDimFeature = Mvx.IoCProvider.Resolve<IStepDimFeature>();
            _thermalProtection = Mvx.IoCProvider.Resolve<IThermalProtectionFeature>();
            _tuningFactorFeature = Mvx.IoCProvider.Resolve<ITuningFactorFeature>();
            _touchDim = Mvx.IoCProvider.Resolve<ITouchDimFeature>();
            _corridor = Mvx.IoCProvider.Resolve<ICorridorFeature>();
            _fileService = Mvx.IoCProvider.Resolve<IFileService>();
            _infoUtils = Mvx.IoCProvider.Resolve<IInfoUtils>();
            _keyService = Mvx.IoCProvider.Resolve<IKeyService>();
        }

        /// <summary>
        /// Creates the single instance on first access and returns that same object on every later
        /// access.
        /// </summary>
        public static ReportUtils Instance { get { if (_instance == null) { _instance = new ReportUtils(); } return _instance; } }

        /// <summary>
        /// Writes header details from configuration and the rows of report into an in-memory CSV.
        /// Only if storage permission is granted does it copy the CSV to a timestamped file in the
        /// reports folder under downloads. Returns the full file path, or null when permission is
        /// missing; the CSV is still built in memory in that case. A null configuration leaves its
        /// header values empty through the null-conditional reads; report must not be null, because
        /// the loop below enumerates it.
        /// </summary>
        public async Task<String> CreateCsv(List<ReportFeature> report, IConfiguration configuration)
        {
            // The nested usings dispose the CSV writer, then the text writer, then the stream. The
            // file copy happens inside them, so the stream is still open when it is read.
            using (MemoryStream stream = new MemoryStream())
            {
                // The StreamWriter sits on the same stream that receives the leading bytes. Those
                // bytes are written before any field, so nothing buffered in this writer can come
                // before them in the file.
                using (var textWriter = new StreamWriter((Stream)stream))
                {
                    using (var csv = new CsvWriter(textWriter, CultureInfo.InvariantCulture))
                    {
                        // These fixed bytes go straight to the memory stream, not through the CSV
                        // writer. Nothing has been written yet, so they become the first bytes of
                        // the exported file, ahead of the first row.
                        byte[] bom = { 0xEF, 0xBB, 0xBF };
                        stream.Write(bom, 0, bom.Length);
                        // The delimiter follows the device culture's list separator rather than a
                        // fixed comma, so a culture whose list separator is a semicolon gives
                        // semicolon-separated rows. It is set before any field is written so that
                        // every row uses the same separator.
                        csv.Configuration.Delimiter = Mvx.IoCProvider.Resolve<ILocalizationInfo>().GetCurrentCultureInfo().TextInfo.ListSeparator;

                        // Header section: a title row ending in a colon, then one label/value row
                        // per luminaire detail. Several labels are written with an empty value, so
                        // those rows still appear, with a blank second column.
                        csv.WriteField($"{Resources.AppResources.F_LuminaireInfo}:");
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_Name);
                        csv.WriteField(configuration?.LuminaireName);
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_OrderCode);
                        csv.WriteField(configuration?.BasicCode);
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_CustomerProject);
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_Description);
                        csv.WriteField(configuration?.DeviceDescription);
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_ConfigID);
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_ECG1Name);
                        csv.WriteField(configuration?.LuminaireName);
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_ECG1Multiplicity);
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_ECG2Name);
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_ECG2Multiplicity);
                        csv.WriteField("");
                        csv.NextRecord();
                        csv.WriteField(Resources.AppResources.F_ImageFileName);
                        csv.WriteField(configuration?.ImageFileName);
                        csv.NextRecord();
                        // A second NextRecord with no fields ends an empty record, which leaves a
                        // blank line between the header section and the parameter section.
                        csv.NextRecord();

                        // Parameter section: one three-column row per property, with the feature
                        // name repeated on every row so that each row carries its feature without
                        // depending on row order. A feature with no properties produces no row
                        // here, unlike GetFlatReport, which still shows its title.
                        csv.WriteField($"{Resources.AppResources.F_ParametersValue}:");
                        csv.NextRecord();
                        // Rows come from report in list order, so the CSV parameter order matches
                        // the section order of GetReport.
                        foreach (ReportFeature feature in report)
                        {
                            foreach (ReportProperty property in feature.ReportProperties)
                            {
                                csv.WriteField(feature.Name);
                                csv.WriteField(property.Name);
                                csv.WriteField(property.Value);
                                csv.NextRecord();
                            }
                        }

                        // The text writer is flushed first so buffered CSV text reaches the memory
                        // stream. The stream is then rewound to position 0 so the copy starts from
                        // the first byte and not from the end left by writing.
                        textWriter.Flush();
                        stream.Flush();
                        stream.Seek(0, SeekOrigin.Begin);
                        // Permission is checked only after the CSV is complete. On denial, path
                        // stays null and the caller receives that null.
                        Boolean isPermissionGranted = await PermissionUtils.Instance.CheckPermissionStatus(Plugin.Permissions.Abstractions.Permission.Storage);
                        string path = null;
                        if (isPermissionGranted)
                        {
                            // The name comes from local time to the second in the yyyyMMdd_HHmmss
                            // pattern, so file names sort in creation order.
                            string nameCsv = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
                            // Builds the downloads path plus the reports folder named by
                            // AppResources, creates that folder if it is absent, and only then
                            // appends the file name.
                            path = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), AppResources.F_T4TFieldReports);
                            _fileService.EnsureFolderExists(path);
                            path = _fileService.CombinePath(path, nameCsv);
                            _fileService.CopyStreamToFile(stream, path);
                        }

                        // Returned from inside the usings; the file copy has already finished when
                        // disposal runs.
                        return path;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the grouped report into display rows. Each feature gives a Title row with its
        /// name in Element1, followed by one KeyValue row per property with the name in Element1
        /// and the value in Element2. Order matches report exactly. A feature with no properties
        /// still gives its Title row, and an empty report gives an empty collection. A new
        /// collection is returned on every call, so a bound view only sees changes once it is given
        /// the new instance.
        /// </summary>
        public ObservableCollection<FlatReportProperty> GetFlatReport(List<ReportFeature> report)
        {
            ObservableCollection<FlatReportProperty> properties = new ObservableCollection<FlatReportProperty>();

            foreach (ReportFeature reportFeature in report)
            {
                // Title rows leave Element2 unset; only KeyValue rows fill both elements.
                properties.Add(new FlatReportProperty() { Type = FlatPropertyType.Title, Element1 = reportFeature.Name });

                foreach (ReportProperty reportProperty in reportFeature.ReportProperties)
                {
                    properties.Add(new FlatReportProperty() { Type = FlatPropertyType.KeyValue, Element1 = reportProperty.Name, Element2 = reportProperty.Value });
                }
            }
            return properties;
        }

        /// <summary>
        /// Turns a feature's lock into report text. Alwayslock gives F_Report_Master and
        /// Onlymasterkeycanunlock gives F_Report_Service. Every other value, including a name
        /// missing from the dictionary, gives F_Report_None.
        /// </summary>
        private string GetConfigurationLock(Dictionary<string, Permission> permissionsDictonary, string name)
        {
            ProtectionLock protectionLock = GetLockByPermissionName(permissionsDictonary, name);
            if (protectionLock == ProtectionLock.Alwayslock)
            {
                return AppResources.F_Report_Master;
            }
            else if (protectionLock == ProtectionLock.Onlymasterkeycanunlock)
            {
                return AppResources.F_Report_Service;
            }
            else
            {
                return AppResources.F_Report_None;
            }
        }

        /// <summary>
        /// Looks name up in the permissions dictionary and lets the key service interpret the
        /// stored permission value. An absent name returns ProtectionLock.None without calling the
        /// key service. GetReport passes fixed feature names, so those strings must match the
        /// dictionary's keys or the row silently reads as none.
        /// </summary>
        private ProtectionLock GetLockByPermissionName(Dictionary<string, Permission> permissionsDictonary, string name)
        {
            // TryGetValue means a feature with no stored permission never throws; that case falls
            // through to the None result below.
            if (permissionsDictonary.TryGetValue(name, out Permission permission))
            {
                return _keyService.GetProtectionLock(permission.Value);
            }

            return ProtectionLock.None;
        }

        /// <summary>
        /// True when the configuration's property dictionary has an entry under name, whatever that
        /// entry holds; the out value is never inspected. GetReport uses this as a second route for
        /// including the tuning factor group.
        /// </summary>
        private bool IsAvailableAdvanced(IConfiguration configuration, string name)
        {

            if (configuration.PropertyDictonary.TryGetValue(name, out EcgProperty ecgProperty))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the grouped report from current feature state. The operating-mode group always
        /// comes first. Feature groups follow in a fixed order, each only when its feature is
        /// available. For astro dim, step dim, mains dim and presence detection, a matching
        /// operating mode is also required. A separate lock group collects one row per included
        /// lockable feature and is added last, only for non-NFC3 interfaces. configuration must not
        /// be null.
        /// </summary>
        public List<ReportFeature> GetReport(IConfiguration configuration)
        {
            // Groups are appended in the order the sections below run, and both CreateCsv and
            // GetFlatReport keep that order.
            List<ReportFeature> report = new List<ReportFeature>();

            // Permission entries keyed by feature name; GetConfigurationLock reads this for every
            // lock row below.
            Dictionary<string, Permission> permissionsDictionary = configuration.PermissionsDictonary;

            // Configuration-lock group. It gathers the two key-status rows plus one lock row from
            // each lockable section, and it joins report only at the very end.
            ReportFeature feature = new ReportFeature() { Name = AppResources.F_Report_ConfigurationLock };

            // Master and service key rows are always present in the lock group, as Yes or No,
            // whatever features are available.
            if (_keyService.HasMasterPassword())
            {
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MasterKeyActive, Value = AppResources.F_Report_Yes });
            }
            else
            {
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MasterKeyActive, Value = AppResources.F_Report_No });
            }

            if (_keyService.HasServicePassword())
            {
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ServiceKeyActive, Value = AppResources.F_Report_Yes });
            }
            else
            {
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ServiceKeyActive, Value = AppResources.F_Report_No });
            };

            // The operating-mode group is added unconditionally, so even a configuration with no
            // available features gives a report with at least this group.
            ReportFeature operatingModeFeature = new ReportFeature() { Name = AppResources.F_Report_OperatingModes };
            // The mode name arrives already formatted from the operating-mode data; no lookup
            // happens here.
            String operatingMode = _operatingModeData.GetCurrentReportOperatingModeName();
            operatingModeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Mode, Value = operatingMode });
            report.Add(operatingModeFeature);

            // Each feature section has the same shape: build its group, add its rows, add its lock
            // row to the lock group, then append the group. Lock rows therefore appear in the same
            // order as the feature groups.
            if (_operatingCurrentFeature.Info.IsAvailable)
            {
                ReportFeature operatingCurrentProtectionFeature = new ReportFeature(_operatingCurrentFeature, AppResources.F_Report_OperatingCurrent);

                // Only SingleCurrent reports a numeric current with the milliampere unit. Any
                // other mode gets the F_Report_LEDSet2 label and no current row.
                if (_operatingCurrentFeature.OperatingCurrentMode == OperatingCurrentMode.SingleCurrent)
                {
                    operatingCurrentProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Mode, Value = AppResources.F_Report_FixedCurrent });
                    operatingCurrentProtectionFeature.ReportProperties.Add(new ReportProperty()
                    {
                        Name = AppResources.F_Report_OperatingCurrent,
                        Value = _operatingCurrentFeature.OperatingCurrent.ToString() + " " + AppResources.F_Report_MilliAmpere
                    });
                }
                else
                {
                    operatingCurrentProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Mode, Value = AppResources.F_Report_LEDSet2 });
                }
                // The lock row for operating current is added in both modes and is keyed by the
                // Operating Current permission name.
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_OperatingCurrent, Value = GetConfigurationLock(permissionsDictionary, "Operating Current") });

                report.Add(operatingCurrentProtectionFeature);
            }

            // Tuning factor is never reported for NFC3 interfaces. Otherwise it is included when
            // the feature reports available, or when the configuration has a TF-0:Enable property
            // even though the feature says unavailable.
            if (!configuration.InterfaceTypes.Contains("NFC3"))
            {
                if ((_tuningFactorFeature.Info.IsAvailable) || IsAvailableAdvanced(configuration, "TF-0:Enable"))
                {
                    ReportFeature tuningFactorFeature = new ReportFeature(_tuningFactorFeature, AppResources.F_Report_TuningFactor);

                    // When enabled, the level and both limits are shown as percentages and the
                    // reference lumen output with a lumen unit. When disabled, only the Active=No
                    // row appears.
                    if (_tuningFactorFeature.Info.IsEnabled)
                    {
                        tuningFactorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                        tuningFactorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TuningLevel, Value = _tuningFactorFeature.TuningFactor.ToString() + AppResources.F_Report_Percentage });
                        tuningFactorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MaximumLimit, Value = _tuningFactorFeature.MaximumTuningFactor.ToString() + AppResources.F_Report_Percentage });
                        tuningFactorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MinimumLimit, Value = _tuningFactorFeature.MinimumTuningFactor.ToString() + AppResources.F_Report_Percentage });
                        tuningFactorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ReferenceLumen, Value = _tuningFactorFeature.ReferenceLumenOutput.ToString() + " " + AppResources.F_Report_Lumen });
                    }
                    else
                    {
                        tuningFactorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                    }

                    // Tuning factor adds two lock rows whether or not it is enabled: one for
                    // limits and lumen and one for the level, each from its own permission entry.
                    feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TuningFactorAndLimits, Value = GetConfigurationLock(permissionsDictionary, "Tuning Factor: Limits / Lumen") });
                    feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TuningLevel, Value = GetConfigurationLock(permissionsDictionary, "Tuning Factor: Level") });

                    report.Add(tuningFactorFeature);
                }
            }

            // Constant lumen lists up to eight steps. Step 1 is always listed when enabled. Steps
            // 2 to 8 are listed only when their time differs from the matching TimesOff entry and,
            // for NFC3, also differs from the previous step's time. Each step is tested on its
            // own, so step 3 can appear while step 2 is hidden.
            if (_constantLumen.Info.IsAvailable)
            {
                ReportFeature constantLumenFeature = new ReportFeature(_constantLumen, AppResources.F_Report_CostantLumen);

                if (_constantLumen.Info.IsEnabled)
                {
                    constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                    // For NFC3, the Times entry is passed as the packed low duty-cycle value to
                    // CreateNFC3OutputValue. That method derives both time and level from it and
                    // from DutyCycleHB1_8 using the step index. Other interfaces join the time and
                    // the AdjustmentLevels entry as given. Both paths cast the values to int
                    // before formatting.
                    constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 1", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element1, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 1) : CreateOutputValue((int)_constantLumen.Times.Element1, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element1, AppResources.F_Report_Percentage) });
                    // The comparison with the previous step matters only for NFC3.
                    // ValidateNFC3CLOTimes returns true for every other interface, so there this
                    // test reduces to the TimesOff check.
                    if ((_constantLumen.Times.Element2 != _constantLumen.TimesOff.Element2) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element2, (int)_constantLumen.Times.Element1, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 2", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element2, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 2) : CreateOutputValue((int)_constantLumen.Times.Element2, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element2, AppResources.F_Report_Percentage) });
                    }
                    if ((_constantLumen.Times.Element3 != _constantLumen.TimesOff.Element3) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element3, (int)_constantLumen.Times.Element2, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 3", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element3, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 3) : CreateOutputValue((int)_constantLumen.Times.Element3, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element3, AppResources.F_Report_Percentage) });
                    }
                    if ((_constantLumen.Times.Element4 != _constantLumen.TimesOff.Element4) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element4, (int)_constantLumen.Times.Element3, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 4", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element4, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 4) : CreateOutputValue((int)_constantLumen.Times.Element4, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element4, AppResources.F_Report_Percentage) });
                    }
                    if ((_constantLumen.Times.Element5 != _constantLumen.TimesOff.Element5) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element5, (int)_constantLumen.Times.Element4, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 5", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element5, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 5) : CreateOutputValue((int)_constantLumen.Times.Element5, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element5, AppResources.F_Report_Percentage) });
                    }
                    if ((_constantLumen.Times.Element6 != _constantLumen.TimesOff.Element6) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element6, (int)_constantLumen.Times.Element5, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 6", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element6, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 6) : CreateOutputValue((int)_constantLumen.Times.Element6, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element6, AppResources.F_Report_Percentage) });
                    }
                    if ((_constantLumen.Times.Element7 != _constantLumen.TimesOff.Element7) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element7, (int)_constantLumen.Times.Element6, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 7", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element7, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 7) : CreateOutputValue((int)_constantLumen.Times.Element7, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element7, AppResources.F_Report_Percentage) });
                    }
                    if ((_constantLumen.Times.Element8 != _constantLumen.TimesOff.Element8) && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element8, (int)_constantLumen.Times.Element7, configuration))
                    {
                        constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = $"{AppResources.F_Report_Step} 8", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element8, AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, AppResources.F_Report_Percentage, 8) : CreateOutputValue((int)_constantLumen.Times.Element8, AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element8, AppResources.F_Report_Percentage) });

                    }
                }
                else
                {
                    constantLumenFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                }

                // The lock row is added even when constant lumen is disabled, as in every section
                // that has a lock row.
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CostantLumen, Value = GetConfigurationLock(permissionsDictionary, "Constant Lumen") });

                report.Add(constantLumenFeature);
            }

            // The counter is divided by 60 before the hour unit is appended; for example, a
            // counter of 6000 is shown as 100 hours.
            if (_lampOperatingTime.Info.IsAvailable)
            {
                ReportFeature lampOperatingTimeFeature = new ReportFeature(_lampOperatingTime, AppResources.F_Report_LampOperatingTime);
                lampOperatingTimeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Time, Value = (_lampOperatingTime.LampOperationCounter / 60) + " " + AppResources.F_Report_Hour });

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_LampOperatingTime, Value = GetConfigurationLock(permissionsDictionary, "Lamp Operating Time") });

                report.Add(lampOperatingTimeFeature);
            }

            // The lifetime value is appended as stored, followed by the resource unit; no
            // conversion happens here.
            if (_endOfLife.Info.IsAvailable)
            {
                ReportFeature endOfLifeFeature = new ReportFeature(_endOfLife, AppResources.F_Report_EndOfLife);

                if (_endOfLife.Info.IsEnabled)
                {
                    endOfLifeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                    endOfLifeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_LifeTime, Value = _endOfLife.EndOfLifeTime + " " + AppResources.F_Report_KiloWattHour });
                }
                else
                {
                    endOfLifeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                }

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_EndOfLife, Value = GetConfigurationLock(permissionsDictionary, "End Of Life") });

                report.Add(endOfLifeFeature);
            }

            // Thermal protection detail rows exist only in resistor-based mode; other modes show
            // just Active and Mode. Within resistor-based mode, ShutOffValue is listed only when
            // ShutOff is set, while the derating level row is added either way.
            if (_thermalProtection.Info.IsAvailable)
            {
                ReportFeature thermalProtectionFeature = new ReportFeature(_thermalProtection, AppResources.F_Report_ThermalProtection);

                if (_thermalProtection.Info.IsEnabled)
                {
                    thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                    // Any mode other than Resistorbased is labelled temperature-based.
                    thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Mode, Value = _thermalProtection.ThermalProtectionMode == ThermalProtectionMode.Resistorbased ? AppResources.F_Report_ResistorBased : AppResources.F_Report_TemperatureBased });
                    if (_thermalProtection.ThermalProtectionMode == ThermalProtectionMode.Resistorbased)
                    {
                        thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StartDerating, Value = _thermalProtection.StartDeratingResistance + " " + AppResources.F_Report_Ohm });
                        thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_EndDerating, Value = _thermalProtection.EndDeratingResistance + " " + AppResources.F_Report_Ohm });
                        if (_thermalProtection.ShutOff)
                        {
                            thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ShutOff, Value = AppResources.F_Report_Yes });
                            thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ShutOffValue, Value = _thermalProtection.ShutOffValue + " " + AppResources.F_Report_Ohm });
                        }
                        else
                        {
                            thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ShutOff, Value = AppResources.F_Report_No });
                        }
                        thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DeratingLevel, Value = _thermalProtection.FinalPowerReductionLevel + AppResources.F_Report_Percentage });
                    }
                }
                else
                {
                    thermalProtectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                }

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_ThermalProtection, Value = GetConfigurationLock(permissionsDictionary, "Thermal Protection") });

                report.Add(thermalProtectionFeature);
            }

            // Dexal PSU shows only whether it is enabled; none of its settings are read.
            if (_dexalPSU.Info.IsAvailable)
            {
                ReportFeature dexalPSUFeature = new ReportFeature(_dexalPSU, AppResources.F_Report_DexalPSU);

                if (_dexalPSU.Info.IsEnabled)
                {
                    dexalPSUFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Enabled, Value = AppResources.F_Report_Yes });
                }
                else
                {
                    dexalPSUFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Enabled, Value = AppResources.F_Report_No });
                }

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DexalPSU, Value = GetConfigurationLock(permissionsDictionary, "Dexal PSU") });

                report.Add(dexalPSUFeature);
            }

            // Dim to dark takes its Active row from its own Active flag rather than from
            // Info.IsEnabled, and it always has exactly one row.
            if (_dimToDark.Info.IsAvailable)
            {
                ReportFeature dimToDarkFeature = new ReportFeature(_dimToDark, AppResources.F_Report_DimToDark);

                dimToDarkFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = _dimToDark.Active ? AppResources.F_Report_Yes : AppResources.F_Report_No });

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DimToDark, Value = GetConfigurationLock(permissionsDictionary, "Dim To Dark") });

                report.Add(dimToDarkFeature);
            }

            // When enabled, the prestart derating value is joined to the degree unit with no
            // space, the derating level is shown as a percentage and the maximum power in watts.
            if (_driverGuard.Info.IsAvailable)
            {
                ReportFeature driverGuardFeature = new ReportFeature(_driverGuard, AppResources.F_Report_DriverGuard);

                if (_driverGuard.Info.IsEnabled)
                {
                    driverGuardFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Enabled, Value = AppResources.F_Report_Yes });
                    driverGuardFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_PrestartDerating, Value = _driverGuard.PrestartDerating + AppResources.F_Report_DegreeCelsius });
                    driverGuardFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DeratingLevel, Value = _driverGuard.DeratingLevel + AppResources.F_Report_Percentage });
                    driverGuardFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MaximumPower, Value = _driverGuard.PowerDeratingLevel + " " + AppResources.F_Report_Watt });
                }
                else
                {
                    driverGuardFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Enabled, Value = AppResources.F_Report_No });
                }

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DriverGuard, Value = GetConfigurationLock(permissionsDictionary, "Driver Guard") });

                report.Add(driverGuardFeature);
            }

            // Astro dim is included only when it is available and the current report operating
            // mode is one of the five listed. The mode getter is called again for each comparison,
            // so it is read up to five times here.
            if (_astroDimFeature.Info.IsAvailable && (this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.AstroDim
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.StepDim
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.AstroDimMorning
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.CorridorMult
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.CircadianLightingMult))
            {
                // The group is built only after the mode check passes, so none of the astro reads
                // below run in other modes.
                ReportFeature astroDimFeature = new ReportFeature(_astroDimFeature, AppResources.F_Report_AstroDim);

                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Submode, Value = _astroDimFeature.AstroDimMode == AstroDimMode.AstroBased ? AppResources.F_Report_AstroBased : AppResources.F_Report_TimeBased });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Location, Value = _astroDimFeature.Location.Name });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Latitude, Value = _astroDimFeature.Location.LatitudeValue.ToString() });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Longitude, Value = _astroDimFeature.Location.LongitudeValue.ToString() });

                // Astro-based mode takes its schedule from the astro-based reference and adds a
                // time-zone row. Time-based mode uses the time-based reference and has no
                // time-zone row.
                TimeValue times;
                if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
                {
                    times = _astroDimFeature.GetAstroBasedReferenceScheduleTime();
                    // The time-zone text is produced by the location from its own Offset.
                    astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TimeZone, Value = _astroDimFeature.Location.GetUTCFromOffset(_astroDimFeature.Location.Offset) });
                }
                else
                {
                    times = _astroDimFeature.GetTimeBasedReferenceScheduleTime();
                }
                // Each fade time is a key into a lookup list of display strings. The display
                // string, not the key, is written with the mm:ss unit.
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_SwitchOnFadeTime, Value = ConstantListValues.Instance.AstroDimSwitchOnRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOnFadeTime).Value + " " + AppResources.F_Report_mmss });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_AstroDimFadeTime, Value = ConstantListValues.Instance.AstroDimRangeValues().Find(x => x.Key == _astroDimFeature.AstroDimFadeTime).Value + " " + AppResources.F_Report_mmss });
                string switchOffTimeValue = ConstantListValues.Instance.AstroDimSwitchOffRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOffFadeTime).Value;
                // When the switch-off lookup returns the literal OFF, no unit is appended and the
                // row reads just OFF.
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_SwitchOffFadeTime, Value = switchOffTimeValue + ((switchOffTimeValue != "OFF") ? " " + AppResources.F_Report_mmss : "") });

                // Steps 1 and 6 carry fixed ON and OFF labels with an empty unit instead of a
                // schedule time, so each reads as the label, a space, then the level and
                // percentage. Steps 2 to 5 format their schedule times as HH:mm in the invariant
                // culture, for example 22:30 followed by the hh:mm unit, a space and the dimming
                // level.
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Step + " 1", Value = CreateOutputValue(AppResources.F_Report_ON, "", (int)_astroDimFeature.DimmingLevels.Element1, AppResources.F_Report_Percentage) });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Step + " 2", Value = CreateOutputValue(times.Element2.ToString(@"HH\:mm", System.Globalization.CultureInfo.InvariantCulture), AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element2, AppResources.F_Report_Percentage) });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Step + " 3", Value = CreateOutputValue(times.Element3.ToString(@"HH\:mm", System.Globalization.CultureInfo.InvariantCulture), AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element3, AppResources.F_Report_Percentage) });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Step + " 4", Value = CreateOutputValue(times.Element4.ToString(@"HH\:mm", System.Globalization.CultureInfo.InvariantCulture), AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element4, AppResources.F_Report_Percentage) });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Step + " 5", Value = CreateOutputValue(times.Element5.ToString(@"HH\:mm", System.Globalization.CultureInfo.InvariantCulture), AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element5, AppResources.F_Report_Percentage) });
                astroDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Step + " 6", Value = CreateOutputValue(AppResources.F_Report_OFF, "", (int)_astroDimFeature.DimmingLevels.Element6, AppResources.F_Report_Percentage) });

                // The astro dim lock row reads the permission stored under Diming Levels rather
                // than an astro-dim name, so any change to that string must still match the
                // permissions dictionary.
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_AstroDim, Value = GetConfigurationLock(permissionsDictionary, "Diming Levels") });

                report.Add(astroDimFeature);
            }

            // The soft switch-off fade time key is translated through DaliFadeTimes and shown with
            // a seconds unit, without the mm:ss reformatting used for the DALI property fade time
            // below.
            if (_softSwitchOff.Info.IsAvailable)
            {
                ReportFeature softSwitchOffFeature = new ReportFeature(_softSwitchOff, AppResources.F_Report_SoftSwitchOff);

                if (_softSwitchOff.Info.IsEnabled)
                {
                    softSwitchOffFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Enabled, Value = AppResources.F_Report_Yes });
                    String fadeTime = ConstantListValues.Instance.DaliFadeTimes.Find(x => x.Key == _softSwitchOff.FadeTime).Value;
                    softSwitchOffFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_FadeTime, Value = fadeTime + " " + AppResources.F_Report_seconds });
                }
                else
                {
                    softSwitchOffFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Enabled, Value = AppResources.F_Report_No }); ;
                }

                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_SoftSwitchOff, Value = GetConfigurationLock(permissionsDictionary, "Soft Switch Off") });

                report.Add(softSwitchOffFeature);
            }

            // Step dim is included only in the five listed step-dim and circadian modes, and it
            // adds no lock row to the lock group.
            if (_stepDimFeature.Info.IsAvailable && (this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.StepDim
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.StepDimReversed
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.StepDimDC
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.StepDimDCReversed
                || this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.CircadianLightingMult))
            {
                ReportFeature stepDimFeature = new ReportFeature(_stepDimFeature, AppResources.F_Report_StepDim);

                stepDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StepDimNominalLevel, Value = _stepDimFeature.NominalLevel + " " + AppResources.F_Report_Percentage });
                stepDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StepDimSDLevel, Value = _stepDimFeature.SdLevel + " " + AppResources.F_Report_Percentage });

                // Start and end fade times are looked up in FadeTimeRangeValues, while the hold
                // time and switch-on fade time both use SwitchOnFadeTimes. All four are written
                // with the mm:ss unit.
                String startFadeTime = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _stepDimFeature.StartFadeTime).Value;
                stepDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StepDimStartFadeTime, Value = startFadeTime + " " + AppResources.F_Report_mmss });

                String holdTime = ConstantListValues.Instance.SwitchOnFadeTimes.Find(x => x.Key == _stepDimFeature.HoldTime).Value;
                stepDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StepDimHoldTime, Value = holdTime + " " + AppResources.F_Report_mmss });

                String endFadeTime = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _stepDimFeature.EndFadeTime).Value;
                stepDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StepDimEndFadeTime, Value = endFadeTime + " " + AppResources.F_Report_mmss });

                String switchOnFadeTime = ConstantListValues.Instance.SwitchOnFadeTimes.Find(x => x.Key == _stepDimFeature.StartupFadeTime).Value;
                stepDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_StepDimSwitchOnFadeTime, Value = switchOnFadeTime + " " + AppResources.F_Report_mmss });

                report.Add(stepDimFeature);
            }

            // Mains dim appears only in MainsDim mode, with start and stop voltages in volts and
            // levels as percentages, and it adds no lock row.
            if (_mainsDimFeature.Info.IsAvailable && (this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.MainsDim))
            {
                ReportFeature mainsDimFeature = new ReportFeature(_mainsDimFeature, AppResources.F_Report_MainsDim);

                mainsDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MainsDimStartVoltage, Value = _mainsDimFeature.StartVoltage + " " + AppResources.F_Report_Volt });
                mainsDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MainsDimStartLevel, Value = _mainsDimFeature.StartLevel + " " + AppResources.F_Report_Percentage });
                mainsDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MainsDimStopVoltage, Value = _mainsDimFeature.StopVoltage + " " + AppResources.F_Report_Volt });
                mainsDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_MainsDimStopLevel, Value = _mainsDimFeature.StopLevel + " " + AppResources.F_Report_Percentage });

                report.Add(mainsDimFeature);
            }

            // Presence detection appears only in the corridor and circadian modes and, like step
            // dim, adds no lock row.
            if (_presenceDetectionFeature.Info.IsAvailable && ((this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.CorridorMult) ||
            this._operatingModeData.GetCurrentReportOperatingModeEnum() == OperatingModeReportEnum.CircadianLightingMult))
            {
                ReportFeature presenceDetectionFeature = new ReportFeature(_presenceDetectionFeature, AppResources.F_Report_PresenceDetection);

                presenceDetectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_PresenceDetectionPDLevel, Value = _presenceDetectionFeature.PdLevel + " " + AppResources.F_Report_Percentage });

                String startFadeTime = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _presenceDetectionFeature.StartFadeTime).Value;
                presenceDetectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_PresenceDetectionStartFadeTime, Value = startFadeTime + " " + AppResources.F_Report_mmss });

                String endFadeTime = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _presenceDetectionFeature.EndFadeTime).Value;
                presenceDetectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_PresenceDetectionEndFadeTime, Value = endFadeTime + " " + AppResources.F_Report_mmss });

                String holdTime = ConstantListValues.Instance.SwitchOnFadeTimes.Find(x => x.Key == _presenceDetectionFeature.HoldTime).Value;
                presenceDetectionFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_PresenceDetectionHoldTime, Value = holdTime + " " + AppResources.F_Report_mmss });

                report.Add(presenceDetectionFeature);
            }

            // DALI property data is gated by its own IsAvailable flag rather than an Info object.
            // When present it is always reported as Active=Yes, and it adds no lock row.
            if (_daliPropertyData.IsAvailable)
            {
                // Built from its name alone, without passing a feature object as the other
                // sections do.
                ReportFeature daliPropertyDataFeature = new ReportFeature() { Name = AppResources.F_Report_DaliPropertyData };

                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                string fadeTime = ConstantListValues.Instance.DaliFadeTimes.Find(x => x.Key == _daliPropertyData.FadeTime).Value;
                // The looked-up fade time string is parsed as seconds and reformatted with colons
                // throughout, so 0.7 seconds becomes 00:00:700.
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertyFadeTime, Value = TimeSpan.FromSeconds(double.Parse(fadeTime)).ToString($@"mm\:ss\:fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                // The fade rate is shown as its looked-up string with a steps-per-second unit; no
                // parsing happens.
                string fadeRate = ConstantListValues.Instance.DaliFadeRates.Find(x => x.Key == _daliPropertyData.FadeRate).Value;
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertyFadeRate, Value = fadeRate + " " + AppResources.F_Report_StepsPerSecond });
                // Levels are turned into text by string concatenation, with no unit added.
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertyMinLevel, Value = _daliPropertyData.MinLevel + "" ?? "" });
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertyMaxLevel, Value = _daliPropertyData.MaxLevel + "" ?? "" });
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertyPowerOnLevel, Value = _daliPropertyData.PowerOnLevel + "" ?? "" });
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertySystemFailureLevel, Value = _daliPropertyData.SystemFailureLevel + "" ?? "" });
                // A dimming curve of 0 is shown as logarithmic; every other value is shown as
                // linear.
                daliPropertyDataFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DaliPropertyDimmingCurve, Value = _daliPropertyData.DimmingCurve == 0 ? AppResources.F_Logarithmic : AppResources.F_Linear });

                report.Add(daliPropertyDataFeature);
            }

            if (_emergencyMode.Info.IsAvailable)
            {
                ReportFeature emergencyModeFeature = new ReportFeature(_emergencyMode, AppResources.F_Report_EmergencyMode);

                // Emergency mode counts as active only when DCLightLevel is below 255. At 255 or
                // above, the level row is left out. The DALI lock row is written in both branches.
                if (_emergencyMode.DCLightLevel < 255)
                {
                    emergencyModeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                    emergencyModeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_DCLightLevel, Value = _emergencyMode.DCLightLevel + "" ?? "" });
                    emergencyModeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Dali_Lock, Value = _emergencyMode.LockDali ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                }
                else
                {
                    emergencyModeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                    emergencyModeFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Dali_Lock, Value = _emergencyMode.LockDali ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                }
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_EmergencyMode, Value = GetConfigurationLock(permissionsDictionary, "Emergency Mode") });

                report.Add(emergencyModeFeature);
            }

            // When enabled, touch dim lists push-function flags, levels, fade and hold times,
            // sensor flags and colours. When disabled, it shows only Active=No. Its lock row is
            // added in both cases.
            if (_touchDim.Info.IsAvailable == true)
            {
                ReportFeature touchDimFeature = new ReportFeature(_touchDim, AppResources.F_Report_TouchDim);

                if (_touchDim.Info.IsEnabled == true)
                {
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSwitch, Value = _touchDim.SwitchOnOff ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSetResetLevel, Value = _touchDim.SetResetLevel ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimDim, Value = _touchDim.DimUpDown ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    // Level rows end with a trailing space and no unit.
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimMainsPowerOn, Value = _touchDim.MainsPowerLevel + " " });

                    // Fade times are looked up as seconds strings and shown as mm:ss.fff; for
                    // example, 2.5 seconds becomes 00:02.500.
                    string fadeTime1 = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _touchDim.FadeTime1).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimOSFadeTime1, Value = TimeSpan.FromSeconds(double.Parse(fadeTime1)).ToString($@"mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimOSDaliLevel, Value = _touchDim.OperativeDaliLevel + " " });
                    // An empty hold-time string is shown as the Infinite text with no unit.
                    // Otherwise the seconds are shown as hh:mm:ss, so 90 seconds becomes 00:01:30.
                    string holdTime2 = ConstantListValues.Instance.TouchDimHoldTimes1RangeValues.Find(x => x.Key == _touchDim.HoldTime2).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimOSHoldTime2, Value = (holdTime2 == "") ? AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(holdTime2)).ToString($@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_hhmmss });
                    string fadeTime3 = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _touchDim.FadeTime3).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimOSFadeTime3, Value = TimeSpan.FromSeconds(double.Parse(fadeTime3)).ToString($@"mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                    string fadeTime4 = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _touchDim.FadeTime4).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSFadeTime4, Value = TimeSpan.FromSeconds(double.Parse(fadeTime4)).ToString($@"mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSDaliLevel, Value = _touchDim.StandbyDaliLevel + " " });
                    string holdTime5 = ConstantListValues.Instance.TouchDimHoldTimes1RangeValues.Find(x => x.Key == _touchDim.HoldTime5).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimOSHoldTime5, Value = (holdTime5 == "") ? AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(holdTime5)).ToString($@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_hhmmss });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimLS, Value = _touchDim.LsActive ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimPD, Value = _touchDim.PdActive ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimPDHoliday, Value = _touchDim.PdHolidayMode ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimAutoDisablePD, Value = _touchDim.AutoDisablePdActive ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    // An empty colour string is shown as the AppResources.Save text instead of a
                    // value. The two level rows below do the same when the level equals 255.
                    string mainsPowerColour = ConstantListValues.Instance.TouchDimColorRangeValues.Find(x => x.Key == _touchDim.MainsPowerColour).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimMainsPC, Value = (mainsPowerColour != "") ? mainsPowerColour + "" : AppResources.Save });
                    string switchOnColour = ConstantListValues.Instance.TouchDimColorRangeValues.Find(x => x.Key == _touchDim.SwitchOnColour).Value;
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSwitchColour, Value = (switchOnColour != "") ? switchOnColour + "" : AppResources.Save });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimPowerLevel, Value = (_touchDim.MainsPowerLevel2 != 255) ? _touchDim.MainsPowerLevel2 + "" : AppResources.Save });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSwitchOnLevel, Value = (_touchDim.OperativeLevel != 255) ? _touchDim.OperativeLevel + "" : AppResources.Save });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDim2ShortPushEnable, Value = _touchDim.SwitchOnOff2 ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDim2DoublePushEnable, Value = _touchDim.SetResetLevel2 ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDim2LongPushEnable, Value = _touchDim.DimUpDown2 ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                }
                else
                {
                    touchDimFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                }
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDim, Value = GetConfigurationLock(permissionsDictionary, "TouchDIM") });

                report.Add(touchDimFeature);
            }

            // Corridor repeats the touch-dim row labels for its push flags. It uses
            // TouchDimHoldTimes2RangeValues for its three hold times, where touch dim uses the
            // first hold-time list. Empty hold strings again show as Infinite.
            if (_corridor.Info.IsAvailable == true)
            {
                ReportFeature corridorFeature = new ReportFeature(_corridor, AppResources.F_Report_Corridor);

                if (_corridor.Info.IsEnabled == true)
                {
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_Yes });
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSwitch, Value = _corridor.SwitchOnOff ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimSetResetLevel, Value = _corridor.SetResetLevel ? AppResources.F_Report_Yes : AppResources.F_Report_No });
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_TouchDimDim, Value = _corridor.DimUpDown ? AppResources.F_Report_Yes : AppResources.F_Report_No });

                    string fadeTime1 = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _corridor.FadeTime1).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorOFadeTime, Value = TimeSpan.FromSeconds(double.Parse(fadeTime1)).ToString($@"mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                    string holdTime2 = ConstantListValues.Instance.TouchDimHoldTimes2RangeValues.Find(x => x.Key == _corridor.HoldTime2).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorOHoldTime, Value = holdTime2 == "" ? AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(holdTime2)).ToString($@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_hhmmss });
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorODali, Value = _corridor.StandbyDaliLevel + " " });
                    string fadeTime3 = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _corridor.FadeTime3).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorS1FadeTime, Value = TimeSpan.FromSeconds(double.Parse(fadeTime3)).ToString($@"mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                    string holdTime4 = ConstantListValues.Instance.TouchDimHoldTimes2RangeValues.Find(x => x.Key == _corridor.HoldTime4).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorS1HoldTime, Value = holdTime4 == "" ? AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(holdTime4)).ToString($@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_hhmmss });
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorS1Dali, Value = _corridor.OperativeDaliLevel + " " });
                    string fadeTime5 = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _corridor.FadeTime5).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorS2FadeTime, Value = TimeSpan.FromSeconds(double.Parse(fadeTime5)).ToString($@"mm\:ss\.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_mmss });
                    string holdTime6 = ConstantListValues.Instance.TouchDimHoldTimes2RangeValues.Find(x => x.Key == _corridor.HoldTime6).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorS2HoldTime, Value = holdTime6 == "" ? AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(holdTime6)).ToString($@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.F_Report_hhmmss });
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorS2Dali, Value = _corridor.Standby2DaliLevel + " " });
                    // The startup behaviour key is translated to its display string and written
                    // with a trailing space.
                    string startupBehaviour = ConstantListValues.Instance.TouchDimStartupBehaviourValues.Find(x => x.Key == _corridor.StartupBehaviour).Value;
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_CorridorStartupBehaviour, Value = startupBehaviour + " " });
                }
                else
                {
                    corridorFeature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Active, Value = AppResources.F_Report_No });
                }
                // The corridor lock row is added whether or not corridor is enabled.
                feature.ReportProperties.Add(new ReportProperty() { Name = AppResources.F_Report_Corridor, Value = GetConfigurationLock(permissionsDictionary, "Corridor") });

                report.Add(corridorFeature);
            }

            // The lock group is appended last and only for non-NFC3 interfaces. For NFC3, the lock
            // rows collected above are dropped.
            if (!configuration.InterfaceTypes.Contains("NFC3"))
            {
                report.Add(feature);
            }
            // For NFC3 the list holds only feature groups; otherwise its last element is the lock
            // group.
            return report;
        }

        /// <summary>
        /// Integer overload: converts the first value to text and passes everything to the string
        /// overload.
        /// </summary>
        private String CreateOutputValue(int firstValue, String firstUnitMeasure, int secondValue, String secondUnitMeasure)
        {
            return CreateOutputValue(firstValue.ToString(), firstUnitMeasure, secondValue, secondUnitMeasure);
        }

        /// <summary>
        /// Joins each value to its unit with no space and separates the two pairs with one space,
        /// so 50, kh, 80, % gives 50kh 80%. An empty first unit, as used for the ON and OFF astro
        /// steps, leaves the label, a space, the level and its unit.
        /// </summary>
        private String CreateOutputValue(String firstValue, String firstUnitMeasure, int secondValue, String secondUnitMeasure)
        {
            StringBuilder outputValue = new StringBuilder("");

            outputValue.Append(firstValue);
            outputValue.Append(firstUnitMeasure);
            outputValue.Append(" ");
            outputValue.Append(secondValue);
            outputValue.Append(secondUnitMeasure);

            return outputValue.ToString();
        }

        /// <summary>
        /// Always true for non-NFC3 configurations. For NFC3 it is true only when this step's raw
        /// value differs from the previous step's, so a repeated value hides the step.
        /// </summary>
        private bool ValidateNFC3CLOTimes(int value, int prevValue, IConfiguration configuration)
        {
            if (!configuration.InterfaceTypes.Contains("NFC3"))
            {
                return true;
            }
            // Compares the raw values as passed, which are the packed NFC3 values cast to int, not
            // decoded times. Two steps with equal time bits but different level bits therefore
            // still count as different.
            return value != prevValue;
        }

        /// <summary>
        /// Decodes one NFC3 constant-lumen step. The time comes from the low four bits of
        /// dutyCycleLB, and the level from its high four bits combined with this step's two bits of
        /// dutyCycleHB1_8. Both are then formatted in the same layout as CreateOutputValue.
        /// </summary>
        private String CreateNFC3OutputValue(long dutyCycleLB, String firstUnitMeasure, long dutyCycleHB1_8, String secondUnitMeasure, int index)
        {
            // Time and level are decoded separately from the same input, and neither result
            // depends on the other.
            long onTime = CalculateCLOTime(dutyCycleLB);
            long onLevel = CalculateCLOLevel(dutyCycleLB, dutyCycleHB1_8, index);
            return CreateNFC3OutputValueString(onTime, firstUnitMeasure, onLevel, secondUnitMeasure);
        }

        /// <summary>
        /// Same layout as the string CreateOutputValue overload, but takes long values.
        /// </summary>
        private String CreateNFC3OutputValueString(long firstValue, String firstUnitMeasure, long secondValue, String secondUnitMeasure)
        {
            StringBuilder outputValue = new StringBuilder("");

            outputValue.Append(firstValue);
            outputValue.Append(firstUnitMeasure);
            outputValue.Append(" ");
            outputValue.Append(secondValue);
            outputValue.Append(secondUnitMeasure);

            return outputValue.ToString();
        }

        /// <summary>
        /// Takes bits 0 to 3 of dutyCycleLB, multiplies by 8192 through the shift, divides by 1000
        /// and rounds to the nearest whole number. A low nibble of 5 gives 40960, then 40.96, then
        /// 41; the largest nibble, 15, gives 122880, then 122.88, then 123. Higher bits are
        /// ignored, so only 16 results are possible.
        /// </summary>
        private long CalculateCLOTime(long dutyCycleLB)
        {
            // Masking before the cast keeps only bits 0 to 3, so even a negative input yields a
            // value from 0 to 15.
            ulong lb = (ulong)(dutyCycleLB & 0x0F);
            // The shift on the ulong is exact and the result is then widened to double, so the
            // division below is floating-point, not integer.
            double cloTimeDb = lb << 13;
            double cloTimeFloatSec = (cloTimeDb / 1000);
            long cloTime = (long)Math.Round(cloTimeFloatSec);
            return cloTime;
        }

        /// <summary>
        /// Builds a 6-bit value from two sources. Bits 4 to 7 of dutyCycleLB become its low four
        /// bits. This step's two bits of dutyCycleHB1_8, at positions 2(index-1) and 2(index-1)+1,
        /// are moved to bits 4 and 5. The result is offset, scaled by 100/128 and raised by one, so
        /// the level always lies between 51 and 100.
        /// </summary>
        private long CalculateCLOLevel(long dutyCycleLB, long dutyCycleHB1_8, int index)
        {
            // Masking with 0xF0 and shifting right by 4 leaves a value from 0 to 15 taken from
            // bits 4 to 7.
            ulong lb = (ulong)((dutyCycleLB & 0xF0) >> 4);
            ulong hb = 0;

            // Each case masks its step's bit pair and shifts it to bits 4 and 5. An index outside
            // 1 to 8 matches no case and leaves hb at 0, so only the low value's bits count.
            switch (index)
            {
                case 1:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0000000000000011);
                    hb <<= 4;
                    break;
                case 2:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0000000000001100);
                    hb <<= 2;
                    break;
                case 3:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0000000000110000);
                    break;
                case 4:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0000000011000000);
                    hb >>= 2;
                    break;
                case 5:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0000001100000000);
                    hb >>= 4;
                    break;
                case 6:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0000110000000000);
                    hb >>= 6;
                    break;
                case 7:
                    hb = (ulong)(dutyCycleHB1_8 & 0b0011000000000000);
                    hb >>= 8;
                    break;
                case 8:
                    hb = (ulong)(dutyCycleHB1_8 & 0b1100000000000000);
                    hb >>= 10;
                    break;
            }

            // The OR cannot collide, because lb uses bits 0 to 3 and hb only bits 4 and 5. For
            // example, an upper nibble of 10 with step bits 11 gives 10 | 48 = 58.
            lb |= hb;
            // Adding 64 moves the 0 to 63 range to 64 to 127; continuing the example, 58 becomes
            // 122.
            lb += 0x40;

            // Integer division truncates: 122 gives 12200 / 128 = 95, and 127 gives 12700 / 128 =
            // 99. The +1 below then lifts the maximum to 100 and the minimum, from 64, from 50 to
            // 51; the example ends at 96.
            lb = (lb * 100) / 128;
            uint cloLevel = (uint)(lb + 1);
            return cloLevel;
        }
    }
}
