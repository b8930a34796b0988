/*
 * Turns the live feature objects of a connected lighting driver into a report and exports it.
 * GetReport reads each feature service that the singleton resolved once. It adds one section per
 * available feature and gathers each feature's lock state into a lock section that is appended
 * last. GetFlatReport reshapes that list into title and key/value rows for display. CreateCsv
 * writes the same list below a luminaire header to a delimited file in a Downloads subfolder, but
 * only once storage or media permission is granted. Private helpers format step values and unpack
 * the packed NFC3 constant-lumen bytes into a time number and a level percentage.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.TFTBackend.FileService.Contracts;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Syrovio.T4TField.Maui.Utils;

/// <summary>
/// Holds one resolved instance of every service it reports on. All of them are resolved in the
/// private constructor, so every report reads whatever state those shared feature objects hold at
/// the moment GetReport runs.
/// </summary>
internal class ReportUtils
{
    /// <summary>
    /// Stays null until Instance is first read, then holds the one object every caller shares.
    /// </summary>
    private static ReportUtils _instance;
    /// <summary>
    /// One field per reported feature or service, each set once in the constructor and never
    /// reassigned in this class.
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
    private IFileService _fileService;
    private IInfoUtils _infoUtils;
    private Syrovio.TFTBackend.KeyService.Contracts.IKeyService _keyService;

    /// <summary>
    /// Resolves every dependency once through the container. The constructor is private and only
    /// Instance calls it, so the references captured here are the ones registered at first access.
    /// Later reports keep reading these same objects rather than resolving again.
    /// </summary>
    private ReportUtils()
    {
        _astroDimFeature = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IAstroDimFeature>();
        _constantLumen = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IConstantLumenFeature>();
        _daliPropertyData = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IDaliPropertyData>();
        _dexalPSU = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IDexalPSUFeature>();
        _dimToDark = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IDimToDarkFeature>();
        _driverGuard = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IDriverGuardFeature>();
        _emergencyMode = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IEmergencyModeFeature>();
        _endOfLife = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IEndOfLifeFeature>();
        _lampOperatingTime = Syrovio.T4TFieldBackend.IoCProvider.Resolve<ILampOperatingTimeFeature>();
        _mainsDimFeature = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IMainsDimFeature>();
        _operatingCurrentFeature = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IOperatingCurrentFeature>();
        _operatingModeData = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IOperatingModeData>();
        _presenceDetectionFeature = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IPresenceDetectionFeature>();
        _softSwitchOff = Syrovio.T4TFieldBackend.IoCProvider.Resolve<ISoftSwitchOffFeature>();
        _stepDimFeature = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IStepDimFeature>();
        _thermalProtection = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IThermalProtectionFeature>();
        _tuningFactorFeature = Syrovio.T4TFieldBackend.IoCProvider.Resolve<ITuningFactorFeature>();
        _touchDim = Syrovio.T4TFieldBackend.IoCProvider.Resolve<ITouchDimFeature>();
        _corridor = Syrovio.T4TFieldBackend.IoCProvider.Resolve<ICorridorFeature>();
        _fileService = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IFileService>();
        _infoUtils = Syrovio.T4TFieldBackend.IoCProvider.Resolve<IInfoUtils>();
        _keyService = Syrovio.T4TFieldBackend.IoCProvider.Resolve<Syrovio.TFTBackend.KeyService.Contracts.IKeyService>();
    }
    public static ReportUtils Instance
    {
        get
        {
            // Lazy creation: the first reader pays for all the container resolutions, and every
            // later read returns the same object and therefore the same feature references.
            if (_instance == null)
            {
                _instance = new ReportUtils();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Builds the whole CSV in memory first and checks permissions only afterwards, so the content
    /// is produced even when nothing is saved. Returns the full path of the written file, or null
    /// when the required permission is not granted; callers must treat null as not saved. The
    /// report list must not be null because it is enumerated directly. The configuration may be
    /// null, in which case the header values taken from it become empty.
    /// </summary>
    public async Task<string> CreateCsv(List<ReportFeature> report, IConfiguration configuration)
    {
        // Values are formatted with the invariant culture, but the field separator comes from the
        // current culture's list separator. A locale whose list separator is a semicolon therefore
        // gets semicolon-separated output, while one using a comma gets comma-separated output.
        var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = Syrovio.T4TFieldBackend.IoCProvider.Resolve<ILocalizationInfo>().GetCurrentCultureInfo().TextInfo.ListSeparator
        };
        // The three using declarations dispose in reverse order at method exit: csv, then writer,
        // then stream. That happens after the file copy, so the stream is still open while it is
        // copied.
        using var stream = new MemoryStream();
        using var writer = new StreamWriter(stream);
        using var csv = new CsvWriter(writer, csvConfig);

        byte[] BOM = { 0xEF, 0xBB, 0xBF };
        // The BOM bytes go straight into the empty MemoryStream at position 0 before the
        // StreamWriter has emitted any text, so they always come ahead of the first CSV line.
        stream.Write(BOM, 0, BOM.Length);
        // The header block is one section title row followed by two-field label and value rows.
        // Customer project, config ID, the second ECG name and both multiplicity fields are
        // written as empty values. The first ECG name repeats the luminaire name.
        csv.WriteField(Resources.AppResources.F_LuminaireInfo + ":");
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
        // Two NextRecord calls in a row leave one blank line between the luminaire block and the
        // parameters block.
        csv.NextRecord();
        csv.WriteField(Resources.AppResources.F_ParametersValue + ":");
        csv.NextRecord();

        // Every parameter row has three fields: feature name, property name and value, so the
        // feature name repeats on each of its rows. A feature with no properties produces no row
        // at all here, whereas GetFlatReport still shows its title.
        foreach (var reportFeature in report)
        {
            foreach (var reportProperty in reportFeature.ReportProperties)
            {
                csv.WriteField(reportFeature.Name);
                csv.WriteField(reportProperty.Name);
                csv.WriteField(reportProperty.Value);
                csv.NextRecord();
            }
        }
        // Flushing pushes the StreamWriter's buffered text into the MemoryStream. Seek then
        // rewinds to the first byte so the copy starts at the beginning of the content, including
        // the leading BOM bytes.
        writer.Flush();
        stream.Flush();
        stream.Seek(0, SeekOrigin.Begin);
        // Starts as Denied and is overwritten in both branches, so the file is saved only when the
        // check that fits the running platform level reports Granted.
        Microsoft.Maui.ApplicationModel.PermissionStatus status = Microsoft.Maui.ApplicationModel.PermissionStatus.Denied;
        // From Tiramisu upward only the Media permission status decides. Older levels need both
        // StorageRead and StorageWrite granted. Any other combination, for example read granted
        // but write denied, counts as Denied.
        if (OperatingSystem.IsAndroidVersionAtLeast(33))
        {
            status = await PermissionUtils.Instance.CheckPermissionStatus<Microsoft.Maui.ApplicationModel.Permissions.Media>();
        }
        else
        {
            Microsoft.Maui.ApplicationModel.PermissionStatus readStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>();
            Microsoft.Maui.ApplicationModel.PermissionStatus writeStoragePermission = await PermissionUtils.Instance.CheckPermissionStatus<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>();

            if (readStoragePermission == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted && writeStoragePermission == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
            {
                status = Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;
            }
            else
            {
                status = Microsoft.Maui.ApplicationModel.PermissionStatus.Denied;
            }

        }
        // Remains null unless the save branch runs, which makes null the return value whenever
        // permission is missing.
        string filename = null;

        if (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
        {

            // The name is built from local time as yyyyMMdd_HHmmss, so two exports within the same
            // second produce the same path.
            string fileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
            // The target folder is a localized subfolder name under the Downloads path. It is
            // ensured before the file path is combined and copied into.
            string directoryPath = _fileService.CombinePath(_infoUtils.GetDownloadFolderPath(), Resources.AppResources.F_T4TFieldReports);
            _fileService.EnsureFolderExists(directoryPath);
            filename = _fileService.CombinePath(directoryPath, fileName);

            // Copies the rewound stream into the combined path, and that same path is what the
            // method returns.
            _fileService.CopyStreamToFile(stream, filename);
        }
        return filename;
    }

    /// <summary>
    /// Flattens the report for a list view. Each feature becomes one Title row followed by one
    /// KeyValue row per property, in report order. Example: a feature with two properties yields
    /// three items, and a feature with none still yields its Title row. A new collection is built
    /// on each call, so later changes to the report list are not reflected in it.
    /// </summary>
    public ObservableCollection<FlatReportProperty> GetFlatReport(List<ReportFeature> report)
    {
        ObservableCollection<FlatReportProperty> items = new ObservableCollection<FlatReportProperty>();
        foreach (var reportFeature in report)
        {
            // Title rows set only Element1, leaving Element2 unset.
            items.Add(new FlatReportProperty { Type = FlatPropertyType.Title, Element1 = reportFeature.Name });
            foreach (var reportProperty in reportFeature.ReportProperties)
            {
                items.Add(new FlatReportProperty { Type = FlatPropertyType.KeyValue, Element1 = reportProperty.Name, Element2 = reportProperty.Value });
            }
        }
        return items;
    }

    /// <summary>
    /// Maps a permission name to a localized lock label. Only Master and Service get their own
    /// labels. Every other lock value, including the Unspecified returned for a name missing from
    /// the dictionary, shows the None label.
    /// </summary>
    private string GetConfigurationLock(Dictionary<string, Permission> permissionsDictonary, string name)
    {
        ProtectionLock protectionLock = GetLockByPermissionName(permissionsDictonary, name);

        if (protectionLock == ProtectionLock.Master)
        {
            return Resources.AppResources.F_Report_Master;
        }
        else if (protectionLock == ProtectionLock.Service)
        {
            return Resources.AppResources.F_Report_Service;
        }
        else
        {
            return Resources.AppResources.F_Report_None;
        }
    }

    /// <summary>
    /// Looks up the given name in the configuration's permission dictionary. The names passed from
    /// GetReport are literal strings, so they must match the dictionary keys. A name that does not
    /// match raises no error; it simply yields Unspecified, which the report then shows as None.
    /// </summary>
    private ProtectionLock GetLockByPermissionName(Dictionary<string, Permission> permissionsDictonary, string name)
    {
        if (permissionsDictonary.TryGetValue(name, out var permission))
        {
            // The key service derives the lock from the permission's Value alone; the name only
            // chooses which permission is read.
            return _keyService.GetProtectionLock(permission.Value);
        }
        return ProtectionLock.None;
    }

    /// <summary>
    /// Returns true when the configuration has a property under this name, whatever its value.
    /// GetReport uses it so that Tuning Factor can appear even when the feature object reports
    /// itself unavailable.
    /// </summary>
    private bool IsAvailableAdvanced(IConfiguration configuration, string name)
    {
        if (configuration.PropertyDictonary.TryGetValue(name, out _))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Builds the report sections in a fixed order: operating mode first, then each available
    /// feature in the order of the blocks below, and the lock section last. The lock section is
    /// created up front so that each feature block can add its own lock row as it runs, but it is
    /// appended only for non-NFC3 interfaces. Unavailable features add neither a section nor a lock
    /// row.
    /// </summary>
    public List<ReportFeature> GetReport(IConfiguration configuration)
    {
        List<ReportFeature> report = new List<ReportFeature>();


        // Read once and shared by every GetConfigurationLock call below.
        var permissionsDictonary = configuration.PermissionsDictonary;


        ReportFeature lockReportFeature = new ReportFeature { Name = Resources.AppResources.F_Report_ConfigurationLock };
        // The master and service key rows are added before any feature block runs, so they always
        // open the lock section ahead of the per-feature lock rows.
        if (_keyService.HasMasterPassword())
        {
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MasterKeyActive, Value = Resources.AppResources.F_Report_Yes });
        }
        else
        {
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MasterKeyActive, Value = Resources.AppResources.F_Report_No });
        }
        if (_keyService.HasServicePassword())
        {
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ServiceKeyActive, Value = Resources.AppResources.F_Report_Yes });
        }
        else
        {
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ServiceKeyActive, Value = Resources.AppResources.F_Report_No });
        }

        //OperatingModes
        ReportFeature OperatingModeFeature = new ReportFeature { Name = Resources.AppResources.F_Report_OperatingModes };
        // The operating mode section is always present and always first, even when none of the
        // features below is available.
        var operatingMode = _operatingModeData.GetCurrentReportOperatingModeName();
        OperatingModeFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Mode, Value = operatingMode });
        report.Add(OperatingModeFeature);


        // Operating current: only FixedCurrent mode shows the current value with the milliampere
        // label. Every other mode is reported with the LEDSet2 label and no value row.
        if (_operatingCurrentFeature.Info.IsAvailable)
        {
            ReportFeature reportOperatingCurrentFeature = new ReportFeature(_operatingCurrentFeature, Resources.AppResources.F_Report_OperatingCurrent);

            if (_operatingCurrentFeature.OperatingCurrentMode == OperatingCurrentMode.FixedCurrent)
            {
                reportOperatingCurrentFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Mode, Value = Resources.AppResources.F_Report_FixedCurrent });
                reportOperatingCurrentFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_OperatingCurrent, Value = _operatingCurrentFeature.OperatingCurrent + " " + Resources.AppResources.F_Report_MilliAmpere });
            }
            else
            {
                reportOperatingCurrentFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Mode, Value = Resources.AppResources.F_Report_LEDSet2 });
            }


            // Each feature block adds its lock row only when its section is added. As a result,
            // the lock section lists the shown sections, except StepDim, MainsDim,
            // PresenceDetection and the DALI property section, which add no lock row.
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_OperatingCurrent, Value = GetConfigurationLock(permissionsDictonary, "Operating Current") });

            report.Add(reportOperatingCurrentFeature);
        }

        // Tuning factor is skipped entirely for NFC3 interfaces, including its two lock rows.
        // Otherwise it appears when the feature reports itself available or when the configuration
        // carries a TF-0:Enable property. Even in that second case, the detail rows still depend
        // on Info.IsEnabled.
        if (!configuration.InterfaceTypes.Contains("NFC3") && (_tuningFactorFeature.Info.IsAvailable || IsAvailableAdvanced(configuration, "TF-0:Enable")))
        {

            ReportFeature reportTuningFactorFeature = new ReportFeature(_tuningFactorFeature, Resources.AppResources.F_Report_TuningFactor);

            // When disabled, the section still stays in the report with a single Active No row and
            // its lock rows are still added. The other blocks that check IsEnabled follow the same
            // pattern.
            if (_tuningFactorFeature.Info.IsEnabled)
            {
                reportTuningFactorFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                // Percent labels are appended here with no space in between, so a tuning factor of
                // 80 reads as 80 followed directly by the label. The lumen value below gets a
                // space before its unit.
                reportTuningFactorFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TuningLevel, Value = _tuningFactorFeature.TuningFactor + Resources.AppResources.F_Report_Percentage });
                reportTuningFactorFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MaximumLimit, Value = _tuningFactorFeature.MaximumTuningFactor + Resources.AppResources.F_Report_Percentage });
                reportTuningFactorFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MinimumLimit, Value = _tuningFactorFeature.MinimumTuningFactor + Resources.AppResources.F_Report_Percentage });
                reportTuningFactorFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ReferenceLumen, Value = _tuningFactorFeature.ReferenceLumenOutput + " " + Resources.AppResources.F_Report_Lumen });
            }
            else
            {
                reportTuningFactorFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
            }

            // Tuning factor contributes two lock rows: one for the limits and reference lumen, and
            // one for the level.
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TuningFactorAndLimits, Value = GetConfigurationLock(permissionsDictonary, "Tuning Factor: Limits / Lumen") });
            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TuningLevel, Value = GetConfigurationLock(permissionsDictonary, "Tuning Factor: Level") });


            report.Add(reportTuningFactorFeature);

        }

        // Constant lumen lists up to eight steps. Step 1 is always shown when the feature is
        // enabled. A step N from 2 to 8 is shown only when its time differs from the matching
        // TimesOff element and, on NFC3 interfaces, also differs from the raw time of step N-1.
        if (_constantLumen.Info.IsAvailable)
        {

            ReportFeature reportconstantLumenFeature = new ReportFeature(_constantLumen, Resources.AppResources.F_Report_CostantLumen);
            if (_constantLumen.Info.IsEnabled)
            {
                reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                // On NFC3 the Times element is treated as a packed byte. Its low nibble gives the
                // time, and its high nibble plus a bit pair of DutyCycleHB1_8 chosen by the step
                // index gives the level. Other interfaces take time and level directly from Times
                // and AdjustmentLevels, cast to int.
                reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 1", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element1, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 1) : CreateOutputValue((int)_constantLumen.Times.Element1, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element1, Resources.AppResources.F_Report_Percentage) });
                // Example on NFC3: if Times.Element2 equals Times.Element1, ValidateNFC3CLOTimes
                // returns false and step 2 is left out even though it differs from TimesOff. On
                // other interfaces only the TimesOff comparison matters.
                if (_constantLumen.Times.Element2 != _constantLumen.TimesOff.Element2 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element2, (int)_constantLumen.Times.Element1, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 2", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element2, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 2) : CreateOutputValue((int)_constantLumen.Times.Element2, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element2, Resources.AppResources.F_Report_Percentage) });
                }
                // Each step is checked on its own, so a hidden step does not stop later steps from
                // showing. Step 4 is still compared with step 3's raw time, not with the last step
                // that was shown.
                if (_constantLumen.Times.Element3 != _constantLumen.TimesOff.Element3 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element3, (int)_constantLumen.Times.Element2, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 3", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element3, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 3) : CreateOutputValue((int)_constantLumen.Times.Element3, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element3, Resources.AppResources.F_Report_Percentage) });
                }
                if (_constantLumen.Times.Element4 != _constantLumen.TimesOff.Element4 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element4, (int)_constantLumen.Times.Element3, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 4", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element4, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 4) : CreateOutputValue((int)_constantLumen.Times.Element4, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element4, Resources.AppResources.F_Report_Percentage) });
                }
                if (_constantLumen.Times.Element5 != _constantLumen.TimesOff.Element5 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element5, (int)_constantLumen.Times.Element4, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 5", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element5, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 5) : CreateOutputValue((int)_constantLumen.Times.Element5, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element5, Resources.AppResources.F_Report_Percentage) });
                }
                if (_constantLumen.Times.Element6 != _constantLumen.TimesOff.Element6 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element6, (int)_constantLumen.Times.Element5, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 6", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element6, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 6) : CreateOutputValue((int)_constantLumen.Times.Element6, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element6, Resources.AppResources.F_Report_Percentage) });
                }
                if (_constantLumen.Times.Element7 != _constantLumen.TimesOff.Element7 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element7, (int)_constantLumen.Times.Element6, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 7", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue((int)_constantLumen.Times.Element7, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 7) : CreateOutputValue((int)_constantLumen.Times.Element7, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element7, Resources.AppResources.F_Report_Percentage) });
                }
                if (_constantLumen.Times.Element8 != _constantLumen.TimesOff.Element8 && ValidateNFC3CLOTimes((int)_constantLumen.Times.Element8, (int)_constantLumen.Times.Element7, configuration))
                {
                    reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 8", Value = configuration.InterfaceTypes.Contains("NFC3") ? CreateNFC3OutputValue(_constantLumen.Times.Element8, Resources.AppResources.F_Report_KiloHour, _constantLumen.DutyCycleHB1_8, Resources.AppResources.F_Report_Percentage, 8) : CreateOutputValue((int)_constantLumen.Times.Element8, Resources.AppResources.F_Report_KiloHour, (int)_constantLumen.AdjustmentLevels.Element8, Resources.AppResources.F_Report_Percentage) });
                }

            }
            else
            {
                reportconstantLumenFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
            }


            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CostantLumen, Value = GetConfigurationLock(permissionsDictonary, "Constant Lumen") });

            report.Add(reportconstantLumenFeature);
        }

        if (_lampOperatingTime.Info.IsAvailable)
        {

            ReportFeature lampOperatingTimeFeature = new ReportFeature(_lampOperatingTime, Resources.AppResources.F_Report_LampOperatingTime);
            // The lamp operation counter is divided by 60 before the hour label is appended. There
            // is no enabled check, so this section always has exactly one row.
            lampOperatingTimeFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Time, Value = _lampOperatingTime.LampOperationCounter / 60 + " " + Resources.AppResources.F_Report_Hour });

            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_LampOperatingTime, Value = GetConfigurationLock(permissionsDictonary, "Lamp Operating Time") });

            report.Add(lampOperatingTimeFeature);
        }

        if (_endOfLife.Info.IsAvailable)
        {

            ReportFeature reportEndOfLifeFeature = new ReportFeature(_endOfLife, Resources.AppResources.F_Report_EndOfLife);
            // Enabled adds the lifetime row with a space before its unit label. Disabled shows
            // only Active No.
            if (_endOfLife.Info.IsEnabled)
            {
                reportEndOfLifeFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                reportEndOfLifeFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_LifeTime, Value = _endOfLife.EndOfLifeTime + " " + Resources.AppResources.F_Report_KiloWattHour });
            }
            else
            {
                reportEndOfLifeFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
            }


            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_EndOfLife, Value = GetConfigurationLock(permissionsDictonary, "End Of Life") });
            report.Add(reportEndOfLifeFeature);
        }

        if (_thermalProtection.Info.IsAvailable)
        {

            ReportFeature reportThermalProtectionFeature = new ReportFeature(_thermalProtection, Resources.AppResources.F_Report_ThermalProtection);
            if (_thermalProtection.Info.IsEnabled)
            {
                reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                // Every mode other than ResistorBased is labelled TemperatureBased. Only
                // ResistorBased adds the resistance rows, so a temperature-based setup shows just
                // the Active and Mode rows.
                reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Mode, Value = _thermalProtection.ThermalProtectionMode == ThermalProtectionMode.ResistorBased ? Resources.AppResources.F_Report_ResistorBased : Resources.AppResources.F_Report_TemperatureBased });
                if (_thermalProtection.ThermalProtectionMode == ThermalProtectionMode.ResistorBased)
                {
                    reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StartDerating, Value = _thermalProtection.StartDeratingResistance + " " + Resources.AppResources.F_Report_Ohm });
                    reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_EndDerating, Value = _thermalProtection.EndDeratingResistance + " " + Resources.AppResources.F_Report_Ohm });
                    // The shut-off value row appears only when ShutOff is set. The derating level
                    // row follows in both cases and carries its percent label with no space.
                    if (_thermalProtection.ShutOff)
                    {
                        reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ShutOff, Value = Resources.AppResources.F_Report_Yes });
                        reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ShutOffValue, Value = _thermalProtection.ShutOffValue + " " + Resources.AppResources.F_Report_Ohm });
                    }
                    else
                    {
                        reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ShutOff, Value = Resources.AppResources.F_Report_No });
                    }
                    reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DeratingLevel, Value = _thermalProtection.FinalPowerReductionLevel + Resources.AppResources.F_Report_Percentage });
                }
            }
            else
            {
                reportThermalProtectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
            }


            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_ThermalProtection, Value = GetConfigurationLock(permissionsDictonary, "Thermal Protection") });


            report.Add(reportThermalProtectionFeature);

        }


        if (_dexalPSU.Info.IsAvailable)
        {

            ReportFeature reportDexalPSUFeature = new ReportFeature(_dexalPSU, Resources.AppResources.F_Report_DexalPSU);
            // Reports only whether the feature is enabled, through an Enabled row rather than an
            // Active row. No further settings are listed.
            if (_dexalPSU.Info.IsEnabled)
            {
                reportDexalPSUFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Enabled, Value = Resources.AppResources.F_Report_Yes });
            }
            else
            {
                reportDexalPSUFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Enabled, Value = Resources.AppResources.F_Report_No });
            }


            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DexalPSU, Value = GetConfigurationLock(permissionsDictonary, "Dexal PSU") });

            report.Add(reportDexalPSUFeature);
        }


        if (_dimToDark.Info.IsAvailable)
        {

            ReportFeature reportDimToDarkFeature = new ReportFeature(_dimToDark, Resources.AppResources.F_Report_DimToDark);
            // Dim to dark decides Yes or No from its own Active flag rather than Info.IsEnabled,
            // and this single row is always the whole section.
            reportDimToDarkFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = _dimToDark.Active ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });

            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DimToDark, Value = GetConfigurationLock(permissionsDictonary, "Dim To Dark") });

            report.Add(reportDimToDarkFeature);
        }


        if (_driverGuard.Info.IsAvailable)
        {

            ReportFeature reportDriverGuardFeature = new ReportFeature(_driverGuard, Resources.AppResources.F_Report_DriverGuard);
            // When enabled, lists prestart derating with the degree label, derating level with the
            // percent label (both unspaced), and maximum power with a spaced watt label.
            if (_driverGuard.Info.IsEnabled)
            {
                reportDriverGuardFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Enabled, Value = Resources.AppResources.F_Report_Yes });
                reportDriverGuardFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_PrestartDerating, Value = _driverGuard.PrestartDerating + Resources.AppResources.F_Report_DegreeCelsius });
                reportDriverGuardFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DeratingLevel, Value = _driverGuard.DeratingLevel + Resources.AppResources.F_Report_Percentage });
                reportDriverGuardFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MaximumPower, Value = _driverGuard.PowerDeratingLevel + " " + Resources.AppResources.F_Report_Watt });
            }
            else
            {
                reportDriverGuardFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Enabled, Value = Resources.AppResources.F_Report_No });
            }


            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DriverGuard, Value = GetConfigurationLock(permissionsDictonary, "Driver Guard") });

            report.Add(reportDriverGuardFeature);

        }

        if (_astroDimFeature.Info.IsAvailable)
        {
            var operatingModeReportEnum = _operatingModeData.GetCurrentReportOperatingModeEnum();
            // AstroDim appears only when the current report mode is one of these AstroDim modes or
            // Autoselect_CustomDali. Autoselect_CustomDali also qualifies for StepDim and
            // PresenceDetection below, so all three sections can appear together.
            if (operatingModeReportEnum == OperatingModeReportEnum.AstroDim_DALI_DT8 ||
            operatingModeReportEnum == OperatingModeReportEnum.AstroDim_DALI_LED ||
            operatingModeReportEnum == OperatingModeReportEnum.AstroDim_104_LxxD100 ||
            operatingModeReportEnum == OperatingModeReportEnum.AstroDim_103_L10x_130_L3x ||
            operatingModeReportEnum == OperatingModeReportEnum.Autoselect_CustomDali)
            {

                ReportFeature reportAstroDimFeature = new ReportFeature(_astroDimFeature, Resources.AppResources.F_Report_AstroDim);
                // The submode row shows TimeBased for any mode other than AstroBased.
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Submode, Value = _astroDimFeature.AstroDimMode == AstroDimMode.AstroBased ? Resources.AppResources.F_Report_AstroBased : Resources.AppResources.F_Report_TimeBased });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Location, Value = _astroDimFeature.Location.Name });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Latitude, Value = _astroDimFeature.Location.LatitudeValue.ToString() });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Longitude, Value = _astroDimFeature.Location.LongitudeValue.ToString() });
                TimeValue timeValue;
                // The step times come from either the astro-based or the time-based reference
                // schedule, depending on the submode. Only astro-based adds the time zone row
                // derived from the location offset.
                if (_astroDimFeature.AstroDimMode == AstroDimMode.AstroBased)
                {
                    timeValue = _astroDimFeature.GetAstroBasedReferenceScheduleTime();
                    reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TimeZone, Value = _astroDimFeature.Location.GetUTCFromOffset(_astroDimFeature.Location.Offset) });
                }
                else
                {
                    timeValue = _astroDimFeature.GetTimeBasedReferenceScheduleTime();


                }
                // Fade times are stored as keys. The report shows the display text of the matching
                // entry in the shared value lists, followed by a space and the mm:ss label.
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_SwitchOnFadeTime, Value = ConstantListValues.Instance.AstroDimSwitchOnRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOnFadeTime).Value + " " + Resources.AppResources.F_Report_mmss });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_AstroDimFadeTime, Value = ConstantListValues.Instance.AstroDimRangeValues().Find(x => x.Key == _astroDimFeature.AstroDimFadeTime).Value + " " + Resources.AppResources.F_Report_mmss });
                var SwitchOffFadeTimeFront = ConstantListValues.Instance.AstroDimSwitchOffRangeValues().Find(x => x.Key == _astroDimFeature.SwitchOffFadeTime).Value;
                // When the looked-up switch-off text is exactly OFF, the unit label is left out.
                // Any other text gets a space and the mm:ss label.
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_SwitchOffFadeTime, Value = SwitchOffFadeTimeFront + (SwitchOffFadeTimeFront != "OFF" ? " " + Resources.AppResources.F_Report_mmss : "") });

                // There are six steps. Step 1 is labelled ON and step 6 OFF, each with an empty
                // time unit. Steps 2 to 5 show the schedule times as 24-hour HH:mm in the
                // invariant culture. Example: step 2 at 22:30 with level 70 becomes 22:30 plus the
                // hh:mm label, a space, then 70 plus the percent label.
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 1", Value = CreateOutputValue(Resources.AppResources.F_Report_ON, "", (int)_astroDimFeature.DimmingLevels.Element1, Resources.AppResources.F_Report_Percentage) });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 2", Value = CreateOutputValue(timeValue.Element2.ToString("HH:mm", CultureInfo.InvariantCulture), Resources.AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element2, Resources.AppResources.F_Report_Percentage) });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 3", Value = CreateOutputValue(timeValue.Element3.ToString("HH:mm", CultureInfo.InvariantCulture), Resources.AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element3, Resources.AppResources.F_Report_Percentage) });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 4", Value = CreateOutputValue(timeValue.Element4.ToString("HH:mm", CultureInfo.InvariantCulture), Resources.AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element4, Resources.AppResources.F_Report_Percentage) });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 5", Value = CreateOutputValue(timeValue.Element5.ToString("HH:mm", CultureInfo.InvariantCulture), Resources.AppResources.F_Report_hhmm, (int)_astroDimFeature.DimmingLevels.Element5, Resources.AppResources.F_Report_Percentage) });
                reportAstroDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Step + " 6", Value = CreateOutputValue(Resources.AppResources.F_Report_OFF, "", (int)_astroDimFeature.DimmingLevels.Element6, Resources.AppResources.F_Report_Percentage) });

                // The AstroDim lock row reads the permission named Diming Levels and is added only
                // when the AstroDim section itself is shown.
                lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_AstroDim, Value = GetConfigurationLock(permissionsDictonary, "Diming Levels") });

                report.Add(reportAstroDimFeature);
            }
        }


        if (_softSwitchOff.Info.IsAvailable)
        {

            ReportFeature reportSoftSwitchOffFeature = new ReportFeature(_softSwitchOff, Resources.AppResources.F_Report_SoftSwitchOff);
            if (_softSwitchOff.Info.IsEnabled)
            {
                reportSoftSwitchOffFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Enabled, Value = Resources.AppResources.F_Report_Yes });
                // The fade time text comes from the DALI fade-time list and is shown with a
                // seconds label. A disabled feature shows only Enabled No.
                var SwitchOffFadeTimeFront = ConstantListValues.Instance.DaliFadeTimes.Find(x => x.Key == _softSwitchOff.FadeTime).Value;
                reportSoftSwitchOffFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_FadeTime, Value = SwitchOffFadeTimeFront + " " + Resources.AppResources.F_Report_seconds });
            }
            else
            {
                reportSoftSwitchOffFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Enabled, Value = Resources.AppResources.F_Report_No });
            }


            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_SoftSwitchOff, Value = GetConfigurationLock(permissionsDictonary, "Soft Switch Off") });

            report.Add(reportSoftSwitchOffFeature);
        }

        if (_stepDimFeature.Info.IsAvailable)
        {
            var operatingModeReportEnum = _operatingModeData.GetCurrentReportOperatingModeEnum();
            // StepDim has its own mode list. StepDim_104_L35xD100 qualifies here, and so does
            // Autoselect_CustomDali. The mode is read again for each gated feature rather than
            // once for the whole report.
            if (operatingModeReportEnum == OperatingModeReportEnum.StepDim_DALI_LED ||
             operatingModeReportEnum == OperatingModeReportEnum.StepDim_104_LxxD100 ||
             operatingModeReportEnum == OperatingModeReportEnum.StepDim_103_L10x_130_L3x ||
             operatingModeReportEnum == OperatingModeReportEnum.StepDim_104_L35xD100 ||
             operatingModeReportEnum == OperatingModeReportEnum.Autoselect_CustomDali)
            {

                ReportFeature reportStepDimFeature = new ReportFeature(_stepDimFeature, Resources.AppResources.F_Report_StepDim);
                // These levels get a space before the percent label, unlike the tuning factor and
                // derating rows.
                reportStepDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StepDimNominalLevel, Value = _stepDimFeature.NominalLevel + " " + Resources.AppResources.F_Report_Percentage });
                reportStepDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StepDimSDLevel, Value = _stepDimFeature.SdLevel + " " + Resources.AppResources.F_Report_Percentage });
                // Start and end fade times are looked up in FadeTimeRangeValues, while hold and
                // switch-on times use SwitchOnFadeTimes. All four are shown with the mm:ss label.
                var StepDimStartFadeTimeFront = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _stepDimFeature.StartFadeTime).Value;
                reportStepDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StepDimStartFadeTime, Value = StepDimStartFadeTimeFront + " " + Resources.AppResources.F_Report_mmss });
                var StepDimHoldTimeFront = ConstantListValues.Instance.SwitchOnFadeTimes.Find(x => x.Key == _stepDimFeature.HoldTime).Value;
                reportStepDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StepDimHoldTime, Value = StepDimHoldTimeFront + " " + Resources.AppResources.F_Report_mmss });
                var StepDimEndFadeTimeFront = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _stepDimFeature.EndFadeTime).Value;
                reportStepDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StepDimEndFadeTime, Value = StepDimEndFadeTimeFront + " " + Resources.AppResources.F_Report_mmss });
                var StepDimStartupFadeTimeFront = ConstantListValues.Instance.SwitchOnFadeTimes.Find(x => x.Key == _stepDimFeature.StartupFadeTime).Value;
                reportStepDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_StepDimSwitchOnFadeTime, Value = StepDimStartupFadeTimeFront + " " + Resources.AppResources.F_Report_mmss });


                report.Add(reportStepDimFeature);
            }
        }


        if (_mainsDimFeature.Info.IsAvailable)
        {
            var operatingModeReportEnum = _operatingModeData.GetCurrentReportOperatingModeEnum();
            // MainsDim is reported only in MainsDim_100_pL36 mode; Autoselect_CustomDali does not
            // qualify here.
            if (operatingModeReportEnum == OperatingModeReportEnum.MainsDim_100_pL36
            )
            {

                ReportFeature reportMainsDimFeature = new ReportFeature(_mainsDimFeature, Resources.AppResources.F_Report_MainsDim);
                reportMainsDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MainsDimStartVoltage, Value = _mainsDimFeature.StartVoltage + " " + Resources.AppResources.F_Report_Volt });
                reportMainsDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MainsDimStartLevel, Value = _mainsDimFeature.StartLevel + " " + Resources.AppResources.F_Report_Percentage });

                reportMainsDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MainsDimStopVoltage, Value = _mainsDimFeature.StopVoltage + " " + Resources.AppResources.F_Report_Volt });
                reportMainsDimFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_MainsDimStopLevel, Value = _mainsDimFeature.StopLevel + " " + Resources.AppResources.F_Report_Percentage });

                report.Add(reportMainsDimFeature);
            }
        }



        if (_presenceDetectionFeature.Info.IsAvailable)
        {
            var operatingModeReportEnum = _operatingModeData.GetCurrentReportOperatingModeEnum();
            // Presence detection is shown for the Presence mode or Autoselect_CustomDali. It uses
            // the same list pairing as StepDim: fade times from FadeTimeRangeValues and the hold
            // time from SwitchOnFadeTimes.
            if (operatingModeReportEnum == OperatingModeReportEnum.Presence ||
            operatingModeReportEnum == OperatingModeReportEnum.Autoselect_CustomDali)
            {
                ReportFeature reportPresenceDetectionFeature = new ReportFeature(_presenceDetectionFeature, Resources.AppResources.F_Report_PresenceDetection);
                reportPresenceDetectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_PresenceDetectionPDLevel, Value = _presenceDetectionFeature.PdLevel + " " + Resources.AppResources.F_Report_Percentage });
                var StartFadeTimeFrontPresenceDetectionFeature = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _presenceDetectionFeature.StartFadeTime).Value;
                reportPresenceDetectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_PresenceDetectionStartFadeTime, Value = StartFadeTimeFrontPresenceDetectionFeature + " " + Resources.AppResources.F_Report_mmss });
                var EndFadeTimeFrontPresenceDetectionFeature = ConstantListValues.Instance.FadeTimeRangeValues.Find(x => x.Key == _presenceDetectionFeature.EndFadeTime).Value;
                reportPresenceDetectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_PresenceDetectionEndFadeTime, Value = EndFadeTimeFrontPresenceDetectionFeature + " " + Resources.AppResources.F_Report_mmss });
                var HoldTimeFront = ConstantListValues.Instance.SwitchOnFadeTimes.Find(x => x.Key == _presenceDetectionFeature.HoldTime).Value;
                reportPresenceDetectionFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_PresenceDetectionHoldTime, Value = HoldTimeFront + " " + Resources.AppResources.F_Report_mmss });
                report.Add(reportPresenceDetectionFeature);
            }
        }

        // The DALI property section is gated by IsAvailable on the data object itself rather than
        // an Info block. When shown, its Active row is always Yes.
        if (_daliPropertyData.IsAvailable)
        {
            ReportFeature reportDaliPropertyData = new ReportFeature
            {
                Name = Resources.AppResources.F_Report_DaliPropertyData
            };

            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });

            var DaliPropertyDataFadeTimeFront = ConstantListValues.Instance.DaliFadeTimes.Find(x => x.Key == _daliPropertyData.FadeTime).Value;
            // The fade-time text is parsed as seconds with double.Parse under the current culture.
            // It is then formatted as minutes, seconds and milliseconds, with a colon before the
            // milliseconds. For example, a text of 2 becomes 00:02:000.
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertyFadeTime, Value = TimeSpan.FromSeconds(double.Parse(DaliPropertyDataFadeTimeFront)).ToString("mm\\:ss\\:fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
            var DaliPropertyDataFadeRateFront = ConstantListValues.Instance.DaliFadeRates.Find(x => x.Key == _daliPropertyData.FadeRate).Value;
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertyFadeRate, Value = DaliPropertyDataFadeRateFront + " " + Resources.AppResources.F_Report_StepsPerSecond });
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertyMinLevel, Value = _daliPropertyData.MinLevel + "" });
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertyMaxLevel, Value = _daliPropertyData.MaxLevel + "" });
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertyPowerOnLevel, Value = _daliPropertyData.PowerOnLevel + "" });
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertySystemFailureLevel, Value = _daliPropertyData.SystemFailureLevel + "" });
            // A DimmingCurve of 0 shows the logarithmic label; any other value shows the linear
            // label.
            reportDaliPropertyData.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DaliPropertyDimmingCurve, Value = _daliPropertyData.DimmingCurve == 0 ? Resources.AppResources.F_Logarithmic : Resources.AppResources.F_Linear });

            report.Add(reportDaliPropertyData);
        }



        if (_emergencyMode.Info.IsAvailable)
        {

            ReportFeature emergencyModeReportFeature = new ReportFeature(_emergencyMode, Resources.AppResources.F_Report_EmergencyMode);
            // A DC light level below 255 counts as active and adds the level row. At 255 or above
            // only Active No and the DALI lock row appear. The DALI lock row is present in both
            // cases.
            if (_emergencyMode.DCLightLevel < 255)
            {
                emergencyModeReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                emergencyModeReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_DCLightLevel, Value = _emergencyMode.DCLightLevel + "" });
                emergencyModeReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Dali_Lock, Value = _emergencyMode.LockDali ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
            }
            else
            {
                emergencyModeReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
                emergencyModeReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Dali_Lock, Value = _emergencyMode.LockDali ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
            }

            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_EmergencyMode, Value = GetConfigurationLock(permissionsDictonary, "Emergency Mode") });
            report.Add(emergencyModeReportFeature);
        }

        if (_touchDim.Info.IsAvailable)
        {

            ReportFeature touchDim1ReportFeature = new ReportFeature(_touchDim, Resources.AppResources.F_Report_TouchDim);
            // When enabled, TouchDim lists switch and dim options, fade, hold and DALI levels, the
            // presence options, colours and the second push settings. When disabled, it shows only
            // Active No.
            if (_touchDim.Info.IsEnabled)
            {
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSwitch, Value = _touchDim.SwitchOnOff ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSetResetLevel, Value = _touchDim.SetResetLevel ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });

                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimDim, Value = _touchDim.DimUpDown ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                // The DALI level rows append a space and an empty unit, so their text ends in a
                // trailing space.
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimMainsPowerOn, Value = _touchDim.MainsPowerLevel + " " + "" });
                var FadeTime1Front = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _touchDim.FadeTime1).Value;
                // Fade times from TouchDimFadeTimes are parsed as seconds and shown as mm:ss.fff
                // with a dot before the milliseconds. For example, a text of 90 gives 01:30.000.
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimOSFadeTime1, Value = TimeSpan.FromSeconds(double.Parse(FadeTime1Front)).ToString("mm\\:ss\\.fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimOSDaliLevel, Value = _touchDim.OperativeDaliLevel + " " + "" });
                var HoldTime2Front = ConstantListValues.Instance.TouchDimHoldTimes1RangeValues.Find(x => x.Key == _touchDim.HoldTime2).Value;
                // An empty hold-time text from the list means Infinite and is shown as that label
                // with no unit. Otherwise the seconds are shown as hh:mm:ss, so 3600 gives
                // 01:00:00.
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimOSHoldTime2, Value = HoldTime2Front == "" ? Resources.AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(HoldTime2Front)).ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_hhmmss });
                var FadeTime3Front = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _touchDim.FadeTime3).Value;
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimOSFadeTime3, Value = TimeSpan.FromSeconds(double.Parse(FadeTime3Front)).ToString("mm\\:ss\\.fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
                var FadeTime4Front = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _touchDim.FadeTime4).Value;
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSFadeTime4, Value = TimeSpan.FromSeconds(double.Parse(FadeTime4Front)).ToString("mm\\:ss\\.fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSDaliLevel, Value = _touchDim.StandbyDaliLevel + " " + "" });
                var HoldTime5Front = ConstantListValues.Instance.TouchDimHoldTimes1RangeValues.Find(x => x.Key == _touchDim.HoldTime5).Value;
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimOSHoldTime5, Value = HoldTime5Front == "" ? Resources.AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(HoldTime5Front)).ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_hhmmss });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimLS, Value = _touchDim.LsActive ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimPD, Value = _touchDim.PdActive ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimPDHoliday, Value = _touchDim.PdHolidayMode ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimAutoDisablePD, Value = _touchDim.AutoDisablePdActive ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                var ColorMainsPowerFront = ConstantListValues.Instance.TouchDimColorRangeValues.Find(x => x.Key == _touchDim.MainsPowerColour).Value;
                // An empty colour text shows the Save label instead of a colour value.
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimMainsPC, Value = ColorMainsPowerFront == "" ? Resources.AppResources.Save : ColorMainsPowerFront + "" });
                var SwitchOnColorMainsPowerFront = ConstantListValues.Instance.TouchDimColorRangeValues.Find(x => x.Key == _touchDim.SwitchOnColour).Value;
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSwitchColour, Value = SwitchOnColorMainsPowerFront == "" ? Resources.AppResources.Save : SwitchOnColorMainsPowerFront + "" });

                // A level of 255 shows the Save label; any other value is shown as a plain number.
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimPowerLevel, Value = _touchDim.MainsPowerLevel2 == 255 ? Resources.AppResources.Save : _touchDim.MainsPowerLevel2 + "" });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSwitchOnLevel, Value = _touchDim.OperativeLevel == 255 ? Resources.AppResources.Save : _touchDim.OperativeLevel + "" });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDim2ShortPushEnable, Value = _touchDim.SwitchOnOff2 ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDim2DoublePushEnable, Value = _touchDim.SetResetLevel2 ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDim2LongPushEnable, Value = _touchDim.DimUpDown2 ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
            }
            else
            {
                touchDim1ReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
            }

            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDim, Value = GetConfigurationLock(permissionsDictonary, "TouchDIM") });
            report.Add(touchDim1ReportFeature);

        }
        //Add Corridor report feature
        if (_corridor.Info.IsAvailable)
        {

            // Corridor repeats the TouchDim switch and dim rows, then lists three groups of fade
            // time, hold time and DALI level. Its hold times are looked up in
            // TouchDimHoldTimes2RangeValues, with the same rule that empty text means Infinite.
            ReportFeature corridorReportFeature = new ReportFeature(_corridor, Resources.AppResources.F_Report_Corridor);
            if (_corridor.Info.IsEnabled)
            {
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_Yes });
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSwitch, Value = _corridor.SwitchOnOff ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimSetResetLevel, Value = _corridor.SetResetLevel ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });

                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_TouchDimDim, Value = _corridor.DimUpDown ? Resources.AppResources.F_Report_Yes : Resources.AppResources.F_Report_No });
                var FadeTime1Front = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _corridor.FadeTime1).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorOFadeTime, Value = TimeSpan.FromSeconds(double.Parse(FadeTime1Front)).ToString("mm\\:ss\\.fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
                var HoldTime2FrontCorridor = ConstantListValues.Instance.TouchDimHoldTimes2RangeValues.Find(x => x.Key == _corridor.HoldTime2).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorOHoldTime, Value = HoldTime2FrontCorridor == "" ? Resources.AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(HoldTime2FrontCorridor)).ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_hhmmss });
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorODali, Value = _corridor.StandbyDaliLevel + " " + "" });

                var FadeTime3Front = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _corridor.FadeTime3).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorS1FadeTime, Value = TimeSpan.FromSeconds(double.Parse(FadeTime3Front)).ToString("mm\\:ss\\.fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
                var HoldTime4Front = ConstantListValues.Instance.TouchDimHoldTimes2RangeValues.Find(x => x.Key == _corridor.HoldTime4).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorS1HoldTime, Value = HoldTime4Front == "" ? Resources.AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(HoldTime4Front)).ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_hhmmss });
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorS1Dali, Value = _corridor.OperativeDaliLevel + " " + "" });

                var FadeTime5Front = ConstantListValues.Instance.TouchDimFadeTimes.Find(x => x.Key == _corridor.FadeTime5).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorS2FadeTime, Value = TimeSpan.FromSeconds(double.Parse(FadeTime5Front)).ToString("mm\\:ss\\.fff", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_mmss });
                var HoldTime6Front = ConstantListValues.Instance.TouchDimHoldTimes2RangeValues.Find(x => x.Key == _corridor.HoldTime6).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorS2HoldTime, Value = HoldTime6Front == "" ? Resources.AppResources.Infinite : TimeSpan.FromSeconds(double.Parse(HoldTime6Front)).ToString("hh\\:mm\\:ss", CultureInfo.InvariantCulture) + " " + Resources.AppResources.F_Report_hhmmss });
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorS2Dali, Value = _corridor.Standby2DaliLevel + " " + "" });

                // Startup behaviour shows its list text followed by a single space.
                var StartupBehaviourFront = ConstantListValues.Instance.TouchDimStartupBehaviourValues.Find(x => x.Key == _corridor.StartupBehaviour).Value;
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_CorridorStartupBehaviour, Value = StartupBehaviourFront + " " });




            }
            else
            {
                corridorReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Active, Value = Resources.AppResources.F_Report_No });
            }

            lockReportFeature.ReportProperties.Add(new ReportProperty { Name = Resources.AppResources.F_Report_Corridor, Value = GetConfigurationLock(permissionsDictonary, "Corridor") });
            report.Add(corridorReportFeature);

        }

        // NFC3 interfaces get no lock section at all, even though the feature blocks above added
        // rows to it.
        if (!configuration.InterfaceTypes.Contains("NFC3"))
        {
            report.Add(lockReportFeature);
        }

        return report;
    }

    /// <summary>
    /// Converts the number with ToString and reuses the string overload, so both overloads produce
    /// the same layout.
    /// </summary>
    private string CreateOutputValue(int firstValue, string firstUnitMeasure, int secondValue, string secondUnitMeasure)
    {
        return CreateOutputValue(firstValue.ToString(), firstUnitMeasure, secondValue, secondUnitMeasure);
    }
    /// <summary>
    /// Layout: the first value and its unit with no space, one space, then the second value and its
    /// unit with no space. Example: 20 with unit U, and 90 with unit P, gives 20U 90P. An empty
    /// first unit, as AstroDim's ON and OFF steps pass, leaves just the label before the space.
    /// </summary>
    private string CreateOutputValue(string firstValue, string firstUnitMeasure, int secondValue, string secondUnitMeasure)
    {
        StringBuilder outputString = new StringBuilder("");
        outputString.Append(firstValue);
        outputString.Append(firstUnitMeasure);
        outputString.Append(" ");
        outputString.Append(secondValue);
        outputString.Append(secondUnitMeasure);

        return outputString.ToString();
    }

    /// <summary>
    /// Outside NFC3 this always returns true, so only the TimesOff check decides. On NFC3 a step is
    /// shown only when its raw value differs from the previous step's raw value. Example: two equal
    /// raw values of 0x35 return false.
    /// </summary>
    private bool ValidateNFC3CLOTimes(int value, int prevValue, IConfiguration configuration)
    {
        if (!configuration.InterfaceTypes.Contains("NFC3"))
        {
            return true;
        }

        return value != prevValue;
    }

    /// <summary>
    /// Decodes one packed NFC3 step byte into a time number and a level percentage, then formats
    /// them with the same layout as CreateOutputValue. The index, from 1 to 8, selects which bit
    /// pair of DutyCycleHB1_8 belongs to this step.
    /// </summary>
    private string CreateNFC3OutputValue(long dutyCycleLB, string firstUnitMeasure, long dutyCycleHB1_8, string secondUnitMeasure, int index)
    {
        var timeValue = CalculateCLOTime(dutyCycleLB);
        var levelValue = CalculateCLOLevel(dutyCycleLB, dutyCycleHB1_8, index);
        return CreateNFC3OutputValueString(timeValue, firstUnitMeasure, levelValue, secondUnitMeasure);
    }

    /// <summary>
    /// Same layout as the string CreateOutputValue overload, but takes long values for the decoded
    /// NFC3 numbers.
    /// </summary>
    private string CreateNFC3OutputValueString(long firstValue, string firstUnitMeasure, long secondValue, string secondUnitMeasure)
    {
        StringBuilder outputString = new StringBuilder("");
        outputString.Append(firstValue);
        outputString.Append(firstUnitMeasure);
        outputString.Append(" ");
        outputString.Append(secondValue);
        outputString.Append(secondUnitMeasure);

        return outputString.ToString();
    }
    /// <summary>
    /// Uses only the low four bits, 0 to 15. It multiplies by 8192, divides by 1000 in double
    /// arithmetic and rounds with Math.Round's default to-even midpoint rule. Example: a low nibble
    /// of 5 gives 40960 / 1000 = 40.96, which rounds to 41. The maximum, 15, gives 122.88, which
    /// rounds to 123, and 0 gives 0.
    /// </summary>
    private long CalculateCLOTime(long dutyCycleLB)
    {

        return (long)Math.Round((double)((dutyCycleLB & 0x0f) * 8192) / 1000);
    }

    /// <summary>
    /// Builds a 6-bit raw level: bits 4 to 7 of the step byte become bits 0 to 3, and the step's
    /// two bits from DutyCycleHB1_8 become bits 4 and 5.
    /// </summary>
    private long CalculateCLOLevel(long dutyCycleLB, long dutyCycleHB1_8, int index)
    {
        var returnValue = (uint)((dutyCycleLB & 0xf0) >> 4);
        uint bitsExtra;
        // Each case masks the step's bit pair, bits 2*(index-1) and 2*index-1 of DutyCycleHB1_8,
        // and shifts it to bits 4 and 5. Example: index 4 masks bits 6 and 7 with 0xc0 and shifts
        // right by 2. Any index outside 1 to 8 adds no extra bits.
        switch (index)
        {
            case 1:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x0003);
                bitsExtra = (bitsExtra << 4);
                break;
            case 2:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x000c);
                bitsExtra = (bitsExtra << 2);
                break;
            case 3:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x0030);
                break;
            case 4:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x00c0);
                bitsExtra = (bitsExtra >> 2);
                break;
            case 5:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x0300);
                bitsExtra = (bitsExtra >> 4);
                break;
            case 6:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x0c00);
                bitsExtra = (bitsExtra >> 6);
                break;
            case 7:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0x3000);
                bitsExtra = (bitsExtra >> 8);
                break;
            case 8:
                bitsExtra = (uint)(dutyCycleHB1_8 & 0xC000);
                bitsExtra = (bitsExtra >> 10);
                break;
            default:
                bitsExtra = 0;
                break;
        }
        // The OR combines without overlap, because returnValue uses only bits 0 to 3 and bitsExtra
        // only bits 4 and 5. The result therefore ranges from 0 to 63.
        returnValue |= bitsExtra;

        // Integer division maps the raw range 0 to 63 onto 50 to 99, and the final +1 gives 51 to
        // 100. Example: high nibble 3 with HB pair 2 at index 1 gives 3 | 32 = 35. Then (35 + 64)
        // * 100 / 128 = 9900 / 128 = 77, so the method returns 78.
        returnValue = (returnValue + 64) * 100 / 128;

        return (long)(returnValue + 1);
    }

}
