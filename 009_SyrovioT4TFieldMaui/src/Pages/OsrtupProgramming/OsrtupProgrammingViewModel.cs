/*
 * Lets the user write a configuration from an imported .osrtup file onto an ECG device, and shows
 * the report packed in that file. ApplyPageParameters stores the device info. Resumed uses that
 * info to select the matching configuration in the configuration service, choose a picture and
 * start an upload of the programming data. Both page commands rely on that selection and on the
 * IsOsrtupFileCorrect flag set there. The programming command copies the current configuration and
 * its property lists into fields, passes through the optional positioning guide to the programming
 * popup, and that popup calls back ProgramEcg. The report command unzips the stored file into a
 * per-device folder and hands the parsed report to the report page, while Suspended resets the
 * configuration service so the selection must be made again on the next Resumed.
 */
#nullable disable

#region Using Directives

using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using ICSharpCode.SharpZipLib.Zip;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Enum;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Pages.ProgrammingInterface;
using Syrovio.T4TField.Maui.Pages.ReportPage;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.ImportService;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.Nfc2;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.RestService;
using Syrovio.TFTBackend.RestService.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
 

#endregion Using Directives

namespace Syrovio.T4TField.Maui.Pages.OsrtupProgramming
{
    // Here is the ViewModel for the Programming View.
    public partial class OsrtupProgrammingViewModel : ConnectionBaseViewModel, IPageNavigation
    {
        private readonly IPersistenceService _persistenceService;
        private readonly IConfigurationService _configurationService;
        private readonly IKeyService _keyService;
        private readonly IUserDialogs _userDialogs;
        private readonly IPreferences _settings;
        private readonly IFileService _fileService;
        private readonly IConfigurationDataStore _configurationDataStore;
        private readonly IProgrammingService _programmingService;
        private readonly INavigationService _navigationService;
        private IRestService _restService;
        /// <summary>
        /// Configuration copied by the programming command and read by ProgramEcg; set back to null
        /// on the invalid-read, missing-configuration and password-mismatch paths of ProgramEcg.
        /// </summary>
        private Syrovio.TFTBackend.ConfigurationService.Contracts.IConfiguration configuration;
        /// <summary>
        /// The properties that are actually written; they start as the local configuration's
        /// properties and are replaced by the downloaded family set when one is fetched.
        /// </summary>
        private List<EcgProperty> properties;
        /// <summary>
        /// A separate list of the local configuration's properties, so the password properties can
        /// still be taken from it after properties has been replaced by the family set.
        /// </summary>
        private List<EcgProperty> localProperties;
        /// <summary>
        /// Device info passed in through ApplyPageParameters; it supplies the file name, basic
        /// code, GTIN and selector used by Resumed and by the report command.
        /// </summary>
        private EcgDeviceInfo info { get; set; }

        /// <summary>
        /// Shown file name, set from info.FileName in Resumed.
        /// </summary>
        [ObservableProperty]
        private string _productionFileName;
        /// <summary>
        /// Device picture chosen in Resumed and also passed on to the report page.
        /// </summary>
        [ObservableProperty]
        private ImageSource _ecgImageSource;

        public ICommand ProgrammCommand { get; set; }
        public ICommand ProductPageCommand { get; set; }
        public ICommand InspectReportCommand { get; set; }

        /// <summary>
        /// Set to true on every Resumed and to false when selecting the configuration throws; both
        /// commands only act while it is true and otherwise show an alert.
        /// </summary>
        public bool IsOsrtupFileCorrect { get; set; }


        #region Constructor

        // The constructor uses the IoC Mechanism to inject the needed service.
        public OsrtupProgrammingViewModel(IPreferences settings,
                                         INavigationService navigationService,
                                         IInfoUtils infoUtils,
                                         IPersistenceService persistenceService,
                                         IConfigurationService configurationService,
                                         IKeyService keyService,
                                         IUserDialogs dialogs,
                                         IRestService restService,
                                         IFileService fileService,
                                         IConfigurationDataStore configurationDataStore,
                                         ILocalizationResourceManager resourceManager,
                                         IProgrammingService programmingService)
            : base(settings,infoUtils,resourceManager)
        {           
            // The null-coalescing keeps the title an empty string when the resource lookup returns
            // null.
            Title = new LocalizedString(() => AppResources.F_Navigation_OstrupProgramming ?? "");
            _persistenceService = persistenceService;
            _configurationService = configurationService;
            _keyService = keyService;
            _userDialogs = dialogs;
            _navigationService = navigationService;
            _settings = settings;
            _restService = restService;
            _fileService = fileService;
            _configurationDataStore = configurationDataStore;
            _programmingService = programmingService;

            // Each command wraps its async handler in an async lambda, so Execute returns to the
            // caller before the handler finishes.
            this.ProgrammCommand = new Command(async () => { await this.OnProgrammCommandAsync(); });
            this.ProductPageCommand = new Command(async () => { await this.OnProductPageCommandAsync(); });
            this.InspectReportCommand = new Command(async () => { await this.OnOpenReportCommandAsync(); });
        }

        #endregion Constructor


        #region Command methods

        /// <summary>
        /// Extracts the entries of the zip at zipFilePath into unzipFolderPath, creating subfolders
        /// as needed, and returns true; any exception is swallowed and turned into false, so
        /// callers only see the flag. Extraction stops at the first entry that cannot be
        /// decompressed, and any later entries are left out.
        /// </summary>
        private async Task<bool> UnzipFileAsync(string zipFilePath, string unzipFolderPath)
        {
            try
            {
                ZipEntry theEntry = new ZipEntry(Path.GetFileNameWithoutExtension(zipFilePath));
                using FileStream fileStreamIn = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read);
                using ZipInputStream zipInStream = new ZipInputStream(fileStreamIn);

                // Reads the first entry header; for an empty archive this is null, the loop is
                // skipped and true is still returned.
                theEntry = zipInStream.GetNextEntry();

                // The destination is made absolute and given a trailing separator, so the prefix
                // test below cannot match a sibling folder; for a destination "data", a path under
                // "data2" is not accepted.
                string unzipFolderFullPath = Path.GetFullPath(unzipFolderPath);
                if (!unzipFolderFullPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    unzipFolderFullPath += Path.DirectorySeparatorChar;
                }

                /*** extracting file ***/
                while (theEntry != null && theEntry.CanDecompress)
                {

                    // Resolves the entry name against the destination; a name containing ".."
                    // segments can resolve to a path outside it.
                    string unzippedFilePath = Path.GetFullPath(unzipFolderPath + "/" + theEntry.Name);
                    // Entries whose resolved path lies outside the destination folder are skipped
                    // instead of being written.
                    if (!unzippedFilePath.StartsWith(unzipFolderFullPath, StringComparison.Ordinal))
                    {
                        theEntry = zipInStream.GetNextEntry();
                        continue;
                    }
                    string unzippedFileDir = Path.GetDirectoryName(unzippedFilePath);

                    if (!Directory.Exists(unzippedFileDir))
                    {
                        Directory.CreateDirectory(unzippedFileDir);
                    }

                    // Directory entries only get their folder created. File entries are copied in
                    // 4096-byte chunks until the zip stream returns 0 at the end of the entry.
                    if (theEntry.IsFile)
                    {
                        using FileStream fileStreamOut = new FileStream(unzippedFilePath, FileMode.Create, FileAccess.Write);
                        byte[] buffer = new byte[4096];
                        int size;
                        do
                        {
                            // The last pass reads 0 bytes, writes nothing and ends the loop.
                            size = await zipInStream.ReadAsync(buffer, 0, buffer.Length);
                            await fileStreamOut.WriteAsync(buffer, 0, size);
                        } while (size > 0);
                        fileStreamOut.Close();
                    }
                    theEntry = zipInStream.GetNextEntry();
                }

                zipInStream.Close();
                fileStreamIn.Close();

                return true;
            }
            catch
            {
                // Any failure during opening, reading or writing ends here, and earlier entries
                // that were already extracted stay on disk.
                return false;
            }
        }

        /// <summary>
        /// Unzips the stored .osrtup file into a LocalApplicationData folder named after the basic
        /// code, reads report.rpt from it, then opens the report page and fills its view model with
        /// the flattened report and the device details.
        /// </summary>
        private async Task OnOpenReportCommandAsync()
        {
            if (IsOsrtupFileCorrect)
            { 
                // get current ECG properties
                var ecg = this._persistenceService.GetDeviceConfiguration(this.info);
                string osrtupFileName = this.info.FileName;

                try
                {
                    // The basic code is split on characters that are not allowed in file names and
                    // joined again with underscores; "AB/CD" becomes the folder "AB_CD".
                    var zipDestinationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), string.Join("_", this.info.BasicCode.Split(Path.GetInvalidFileNameChars())));
                    // The imported file is looked up by name in the import service's internal
                    // storage.
                    var filePath = Path.Combine(ImportService.InternalStoragePath, osrtupFileName);

                    bool isUnzippedDone = await UnzipFileAsync(filePath, zipDestinationPath);
                    var files = Directory.GetFiles(zipDestinationPath);

                    if (isUnzippedDone)
                    {
                        // The archive must hold report.rpt at its root; if it is missing, the
                        // reader throws and the catch below shows the directory error.
                        StreamReader sr = new StreamReader(@zipDestinationPath + "/report.rpt");
                        string xmlTemplateRpt = sr.ReadToEnd();
                        sr.Close();

                        // The page is opened first; the view model is then resolved from the
                        // container and its data is set.
                        await this._navigationService.NavigateToPageAsync(typeof(ReportView));
                        ReportViewModel viewModel = IoCProvider.Resolve<ReportViewModel>();

                        // The report XML is deserialised into features and then flattened into the
                        // list the report page binds to.
                        List<ReportXmlFeature> theRpt = ReportFromXmlUtils.Instance.DeserializeRpt(xmlTemplateRpt);
                        ObservableCollection<FlatReportProperty> flatRpt = ReportFromXmlUtils.Instance.GetFlatReport(theRpt);
                        // The luminaire name comes from the configuration selected for the stored
                        // device's serial number.
                        var config = _configurationService.SelectConfigurationForSerialNumber(ecg);

                        viewModel.ReportFlatList = flatRpt;
                        viewModel.IsECGInfoBoxVisible = true;
                        viewModel.LuminaireName = config.LuminaireName;
                        viewModel.ECGImageSource = EcgImageSource;
                        viewModel.Gtin = AppResources.F_GTIN + ": " + this.info.Gtin.ToString();
                        viewModel.BasicCode = AppResources.F_BasicCode + ": " + this.info.BasicCode;

                    }
                    else
                    {
                        // A failed unzip is reported with the directory error message.
                        AlertConfig popupAlert = new AlertConfig();
                        popupAlert.Message = this.GetDirectoryErrorMessage();
                        await _userDialogs.AlertAsync(popupAlert.Message);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from unzipping, reading, parsing or navigating is logged and
                    // shown with the same directory error as a failed unzip.
                    Logger.TaggedError("OsrtupOpenError", "Error during reading of file and exporting data: " + e.Message);
                    AlertConfig popupAlert = new AlertConfig();
                    popupAlert.Message = this.GetDirectoryErrorMessage();
                    await _userDialogs.AlertAsync(popupAlert.Message);
                }
            }

            else
            {
                // Reached when Resumed marked the file as not correct; this alert is synchronous.
                _userDialogs.Alert("Configuration Empty. Try with another .osrtup file.");
            }
        }

        private async Task OnProductPageCommandAsync()
        {
            // Opens the product catalog page for the device in the browser, using info.ToString()
            // as the path end; when info is null the concatenation adds an empty string.
            await Launcher.Default.OpenAsync(new Uri("https://catalog.example/ds/ecat/com/en/" + this.info?.ToString()));
        }

        private async Task OnProgrammCommandAsync()
        { 
            // The configuration selected in Resumed is copied here, together with two separate
            // lists of its properties. ProgramEcg can therefore reassign properties while
            // localProperties keeps the local set.
            if (IsOsrtupFileCorrect)
            {
                configuration = this._configurationService.GetCurrentConfiguration();
                this.localProperties = this._configurationService.GetConfigurationProperties().ToList();
                properties = this._configurationService.GetConfigurationProperties().ToList();

                // Programming only goes on when the adapter reports that it is ready.
                if (this.CheckIfAdapterIsReady())
                {
                    await ShowPositionGuidePopup();
                }
                else
                {
                    AlertConfig popupAlert = new AlertConfig();
                    popupAlert.Message = this.GetAdapterDisabledMessage();
                    await _userDialogs.AlertAsync(popupAlert.Message);
                }
            }

            else
            {
                _userDialogs.Alert("Configuration Empty. Try with another .osrtup file.");
            }
        }

        /// <summary>
        /// While the preference IsPositioningGuidePopupShown is not set (its default is false), the
        /// positioning guide page opens and receives ProgramEcgPopup as its Action. Otherwise the
        /// programming popup opens directly.
        /// </summary>
        private async Task ShowPositionGuidePopup()
        {
            if (_settings.Get("IsPositioningGuidePopupShown", false))
            {
                await ProgramEcgPopup();
            }
            else
            {
                BTGuidePopupParameter parameter = new BTGuidePopupParameter(true)
                {
                    Action = ProgramEcgPopup
                };
                await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView), parameter);
            }
        }

        private async Task ProgramEcgPopup()
        {
            // The popup runs in write mode with ProgramEcg as its programming callback and the
            // success text to show afterwards.
            ProgrammingParameter parameter = new ProgrammingParameter(true)
            {
                ProgrammingAction = ProgramEcg,
                Title = new LocalizedString(() => AppResources.F_ProgrammingViewWritingPopupTitle),
                ProgrammingType = ProgrammingType.Write,
                TextDialogAfterAction = AppResources.F_DialogProgrammingSuccessfulText
            };

            await _navigationService.ShowPopupAsync(typeof(ProgrammingView), parameter);
        }

        /// <summary>
        /// Callback run by the programming popup. It reads the device, checks it against the
        /// configuration, collects the password properties, sets the master and service passwords
        /// through the key service, and writes the properties. It returns false only when the
        /// device read is invalid. An unsupported device or a refused unlock ends in an exception
        /// instead.
        /// </summary>
        private async Task<bool> ProgramEcg(BaseViewModel owner, IProgrammingService programmingService, CancellationToken cancellationToken)
        {
            Logger.Trace("OsrtupProgrammingViewModel.ProgrammEcg reading ECG ...");
            var selectionResult = programmingService.ReadDevice(cancellationToken);
            bool isCrcCorrupted = false;
            // The CRC check applies only to PWM configurations. A corrupted CRC later lets a
            // device that may not be unlocked be programmed from scratch.
            if (_keyService.IsPWMConfig())
            {
                 isCrcCorrupted = IsCrcCorrupted(selectionResult, programmingService);
            }
            if (selectionResult.IsValid)
            {
                Logger.Trace($"OsrtupProgrammingViewModel.ProgrammEcg reading ECG done Selector = {selectionResult}");
                if (configuration != null)
                {
                    //check if new defaults should be set
                    List<EcgProperty> familyProperties = null;
                    IEnumerable<EcgProperty> onlyPasswordsConfig;
                    // Network state is read once and decides both the family request and, later,
                    // whether the family variants of the key-service calls are used.
                    NetworkAccess accessType = Connectivity.Current.NetworkAccess;
                    // When the device's selector differs from the configuration (hardware version
                    // ignored) and there is internet, family data is requested for the device,
                    // sending the stored .osrtup file with it.
                    if (!selectionResult.EqualsWithoutHwVersion(configuration.Selector) && accessType == NetworkAccess.Internet)
                    {
                        // The first three entries of the retrieved list are passed on, in order,
                        // as the request's GTIN, firmware and hardware arguments.
                        List<string> gtinFwHw = programmingService.RetrieveGtinFwHw();
                        // Any exception from reading the file or from the request is logged and
                        // leaves familyProperties null; the request is waited for through Result.
                        try
                        {
                            MemoryStream ms = new MemoryStream();
                            string OsrtupfilePath = Path.Combine(Syrovio.TFTBackend.ImportService.ImportService.InternalStoragePath, this.configuration.FileName);
                            using (FileStream osrtupStream = File.OpenRead(OsrtupfilePath)) { osrtupStream.CopyTo(ms); }

                            //get family for new passwords
                            familyProperties = _restService.PostAsyncProgrammingFamilyData(ms, gtinFwHw[0], gtinFwHw[1], gtinFwHw[2],AppResources.F_WaitingCloudResponse,AppResources.F_Error_FamilyProgramming).Result.PropertyDictonary.Values.ToList();
                        }
                        catch (Exception e)
                        {
                            Logger.TaggedException("Error in OsrtupProgrammingViewModel.ProgramEcg  with _restService.PostAsyncProgrammingFamilyData " + e.Message, "", e);
                        }

                        // Without family data, a device whose selector differs from the
                        // configuration is rejected as not supported.
                        if (familyProperties == null)
                        {
                            if (!selectionResult.EqualsWithoutHwVersion(configuration.Selector))
                            {
                                throw new DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported + "\n" +
                                            $"GTIN: {configuration.Gtin.GtinValue} " + "FW: " + configuration.FW_Major
                                            , (int)Syrovio.TFTBackend.BaseTypes.ValidationResult.NotProductedBySyrovio);
                            }
                            properties = localProperties;
                        }

                        // The family properties replace the local ones whenever they were fetched.
                        properties = familyProperties ?? localProperties;

                        //add passwords to be written - default set without hardwareversion
                        onlyPasswordsConfig = localProperties.Where(p => p.PropertyName == "BIO-0:MasterPwd" || p.PropertyName == "MSK-0:MasterPwd" || p.PropertyName == "PwmConfig-0:MasterPwd" || p.PropertyName == "Pwd1-1:EncryptedPassword" || p.PropertyName == "Pwd1-1:Password");

                        // The five password names are filtered lazily; the Where query is
                        // evaluated only when GetPropertyValues enumerates it.
                        programmingService.GetPropertyValues(onlyPasswordsConfig);
                    }
                    else
                    {
                        // Offline, or when the selector matches: the device must match the
                        // configuration with the hardware version ignored, otherwise it is
                        // rejected.
                        if (!selectionResult.EqualsWithoutHwVersion(configuration.Selector))
                        {
                            throw new DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported + "\n" +
                                        $"GTIN: {configuration.Gtin.GtinValue} " + "FW: " + configuration.FW_Major
                                        , (int)Syrovio.TFTBackend.BaseTypes.ValidationResult.NotProductedBySyrovio);
                        }
                        // Here properties still holds the local configuration's list, so the
                        // passwords come from the same set as in the family branch.
                        onlyPasswordsConfig = properties.Where(p => p.PropertyName == "BIO-0:MasterPwd" || p.PropertyName == "MSK-0:MasterPwd" || p.PropertyName == "PwmConfig-0:MasterPwd" || p.PropertyName == "Pwd1-1:EncryptedPassword" || p.PropertyName == "Pwd1-1:Password");

                        programmingService.GetPropertyValues(onlyPasswordsConfig);
                    }

                    // Monitoring data properties are removed from the list before anything is
                    // written.
                    _programmingService.RemoveMonitoringDataProperties(properties);
                    // NFC3 interfaces are written directly, without any master or service password
                    // handling.
                    if (configuration.InterfaceTypes.Contains("NFC3"))
                    {
                        programmingService.ProgramConfiguration(properties, "osrtupImport");

                        return await Task.FromResult(true);
                    }

                    // With no master password on record, the device is treated as new: the old
                    // master password is 0 and the service password comes from the properties. The
                    // family variants also receive the property list when family data was fetched.
                    if (!_keyService.HasMasterPassword())
                    {
                        if (accessType == NetworkAccess.Internet && familyProperties != null)
                        {
                            _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                        }

                        else
                        {
                            _keyService.ManageMasterPasswordForDeviceProgramming(0, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                        }

                        if (accessType == NetworkAccess.Internet && familyProperties != null)
                        {
                            _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                        }
                        else
                        {
                            _keyService.ManageServicePasswordForDeviceProgramming(this.GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                        }
                        programmingService.ProgramConfiguration(properties, "osrtupImport");

                        return await Task.FromResult(true);
                    }
                    else
                    {
                        // With a master password on record, rework needs UnlockDriver and a valid
                        // rework key. NFC interfaces check the key as an OEM key and others as a
                        // master password. A failed check falls through to the PWM CRC test below.
                        if (configuration.UnlockDriver)
                        {
                            bool keyValidation = configuration.InterfaceTypes.Contains("NFC") ? _keyService.ValidateOemKeyPassword(configuration.ReworkKey) : _keyService.ValidateMasterPassword(configuration.ReworkKey);
                            if (keyValidation)
                            {
                                if (accessType == NetworkAccess.Internet && familyProperties != null)
                                {
                                    // During rework, the old master password from the
                                    // configuration is replaced by the new one.
                                    _keyService.ManageMasterPasswordForDeviceFamilyProgramming(configuration.OldMasterPassword, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                                }

                                else
                                {
                                    _keyService.ManageMasterPasswordForDeviceProgramming(configuration.OldMasterPassword, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                                }

                                if (accessType == NetworkAccess.Internet && familyProperties != null)
                                {
                                    _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                                }

                                else
                                {
                                    _keyService.ManageServicePasswordForDeviceProgramming(this.GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                                }

                                programmingService.ProgramConfiguration(properties, "osrtupImport");
                                return await Task.FromResult(true);
                            }
                        }
                        else
                        {
                            // Without UnlockDriver, only a PWM device with a corrupted CRC may go
                            // on; any other device is refused.
                            if (!(_keyService.IsPWMConfig() && isCrcCorrupted))
                            {
                                throw new OperationFailedException("ProgrammEcg: Programming options does not allow to unlock the driver!", (int)Syrovio.TFTBackend.BaseTypes.ValidationResult.ProductTypeMismatch);
                            }
                        }

                        // A PWM device with a corrupted CRC is programmed like a new one, with the
                        // old master password 0.
                        if (_keyService.IsPWMConfig() && isCrcCorrupted)
                        {
                            if (accessType == NetworkAccess.Internet && familyProperties != null)
                            {
                                _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                            }
                            else
                            {
                                _keyService.ManageMasterPasswordForDeviceProgramming(0, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                            }

                            if (accessType == NetworkAccess.Internet && familyProperties != null)
                            {
                                _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                            }
                            else
                            {
                                _keyService.ManageServicePasswordForDeviceProgramming(this.GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                            }

                            programmingService.ProgramConfiguration(properties, "osrtupImport");
                            return await Task.FromResult(true);
                        }
                        else
                        {
                            // Reached when the rework key was rejected and the CRC case does not
                            // apply; the copied state is cleared before throwing.
                            this.configuration = null;
                            this.localProperties = null;
                            this.properties = null;
                            throw new OperationFailedException("ProgrammEcg: Master password are not the same as in the device!", (int)Syrovio.TFTBackend.BaseTypes.ValidationResult.ProductTypeMismatch);
                        }
                    }
                }
                else
                {
                    // Reached when no configuration was selected; the copied state is cleared
                    // before throwing.
                    this.configuration = null;
                    this.localProperties = null;
                    this.properties = null;
                    throw new OperationFailedException("ProgrammEcg: Device is not supported!", (int)Syrovio.TFTBackend.BaseTypes.ValidationResult.NotProductedBySyrovio);

                }
            }
            else
            {
                // An invalid read clears the copied state and reports failure through the return
                // value, not an exception.
                Logger.Trace("OsrtupProgrammingViewModel.ProgrammEcg reading ECG failed");
                this.configuration = null;
                this.localProperties = null;
                this.properties = null;
                return await Task.FromResult(false);
            }
        }
        /// <summary>
        /// Returns the IntValue of the first property, in list order, carrying one of the three
        /// service password names; returns 0 when none is present. A negative value makes
        /// Convert.ToUInt32 throw OverflowException.
        /// </summary>
        private uint GetServicePasswordDecryptedBytes(List<EcgProperty> properties)
        {
            // take service from MSK , PWM or Pwd2 property - depending on memory bank
            var prop = properties.Where(p => p.PropertyName == "MSK-0:ServicePwd" || p.PropertyName == "PwmConfig-0:ServicePwd" || p.PropertyName == "Pwd2-1:Password").FirstOrDefault();

            if (prop == null)
            {
                return 0;
            }

            return Convert.ToUInt32(prop.IntValue);
        }

        #endregion Command methods



        #region Overrides

        // Overriden from Base
        public async override void Resumed()
        {
            // Because Resumed is async void, the steps after its first await run after it has
            // already returned to the caller.
            base.Resumed();
            
            // Marked correct at first; the catch blocks below clear the flag when selection fails.
            this.IsOsrtupFileCorrect = true;

            // very important that you call it - otherwise CurrentConfiguration is null.
            if (this.info != null)
            {
                this.ProductionFileName = info.FileName;

                // The stored device configuration for the imported info is the input to selection
                // and the fallback source of the picture.
                var ecg = this._persistenceService.GetDeviceConfiguration(this.info);

                try
                {
                    this._configurationService.SelectConfiguration(ecg);
                }
                catch (DeviceNotSupportedException ex)
                {
                    // An unsupported device gets a confirm dialog whose cancel button is
                    // relabelled as a link. Choosing it (ConfirmAsync returns false) opens the
                    // device description store page, and in both cases the page closes and the
                    // method returns.
                    ConfirmConfig popupConfig = new ConfirmConfig();
                    popupConfig.SetCancelText(AppResources.HyperlinkDDLabel);

                    popupConfig.Message = AppResources.ErrorDeviceNotSupported
                           + "\n" + ex.Message + "\n\n"
                           + AppResources.DeviceNotInDDFile;

                    if (!await this._userDialogs.ConfirmAsync(popupConfig))
                    {
                        await Launcher.Default.OpenAsync(new Uri(T4TUrls.GetT4TServiceUrl("ddstore/#/field")));
                    }

                    base.Close();
                    this.IsOsrtupFileCorrect = false;
                    return;
                }
                catch (Exception e)
                {
                    // Other selection errors are only logged; the method still goes on to load the
                    // picture and start the upload.
                    this.IsOsrtupFileCorrect = false;
                    Logger.TaggedError("SelectConfigurationError", e.Message);
                }

                this._configurationService.GetCurrentConfiguration();

                int indexFound = -1;
                this.EcgImageSource = null;
                // The picture is preferably taken from a stored configuration whose selector
                // matches the device's GTIN.
                List<EcgDeviceInfo> configurations = await this._configurationDataStore.LoadAllOstrudConfigurations();

                if (configurations.Count != 0)
                {
                    try
                    {
                        // FirstOrDefault returns null when nothing matches, so reading Id throws
                        // and the catch turns that into -1.
                        indexFound = configurations.FirstOrDefault(s => s.Selector.MatchGtin(this.info.Selector)).Id;
                    }
                    catch (Exception)
                    {
                        indexFound = -1;
                    }
                    if (indexFound != -1)
                    {
                        // The stream factory reads the stored PNG file again each time the image
                        // source is loaded.
                        this.EcgImageSource = ImageSource.FromStream(() =>
                        {
                            return new MemoryStream(this._fileService.ReadBinaryFile(_configurationDataStore.GetFileName(indexFound, "png")));
                        });
                    }
                }
                // The picture embedded in the device configuration is used when no stored entry
                // matched, including when none are stored.
                if (this.EcgImageSource == null && indexFound == -1)
                {
                    
                    this.EcgImageSource = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(ecg.ThePicture);
                    });
                }

                // The upload of the current configuration runs on a separate task that is never
                // awaited, so Resumed neither waits for it nor sees its result.
                _ = Task.Factory.StartNew(() => _restService.UploadProgrammingData(_configurationService.GetCurrentConfiguration(),null,"osrtupImport"));
            }
        }

        /// <summary>
        /// Looks up the stored device by the read selector and finds its configuration's
        /// PwmConfig-0:MasterPwd property to learn which memory bank holds it. It then checks that
        /// bank's CRC in a copy of the read device. Returns true only when a stored device exists
        /// and that CRC is wrong. First throws InvalidOperationException if the property is
        /// missing.
        /// </summary>
        public bool IsCrcCorrupted(EcgSelector selector, IProgrammingService programmingService)
        {
            // The asynchronous lookup is waited for through Result; a null result means no stored
            // device and gives false.
            var currentDevice = _persistenceService.SelectDevice(selector).Result;
            if (currentDevice != null)
            {
                var ecgFromDB = this._persistenceService.GetDeviceConfiguration(currentDevice);
                var configurationFromDB = this._configurationService.SelectConfigurationForSerialNumber(ecgFromDB);
                var configs = _configurationService.GetConfigurationPropertyForSerialNumber(configurationFromDB).ToList();
                var pwmProperty = configs.First(prop => prop.PropertyName == "PwmConfig-0:MasterPwd");
                var memoryBank = pwmProperty.Allocation.MemoryBank;

                var readDeviceFromDB = programmingService.CopyDeviceWithoutCRC();
                var cd = readDeviceFromDB.MemoryBanks[memoryBank];
                // The bank is cast to CrcValidator to read its CRC state; the cast throws
                // InvalidCastException if the bank is of another type.
                var crcValidator = (CrcValidator)cd;
                if (!crcValidator.CrcIsCorrect)
                {
                    return true;
                }
            }
            return false;
        }

        // Overriden from Base
        public override void Suspended()
        {
            // Resetting the configuration means Resumed has to select it again before either
            // command can use it.
            base.Suspended();
            Logger.Trace("OsrtupProgrammingViewModel.Suspended");
            this._configurationService.ResetConfiguration();
        }

        #endregion Overrides

        #region Overrides IPageNavigation

        /// <summary>
        /// The parameter must be an OsrtupProgrammingParameter. Any other object, or null, makes
        /// the as-cast return null and reading Info throw NullReferenceException.
        /// </summary>
        public void ApplyPageParameters(object parameter)
        {
            this.info = (parameter as OsrtupProgrammingParameter).Info;
        }

        #endregion Overrides IPageNavigation

        #region OsrtupProgrammingParameter

        /// <summary>
        /// Carries the device info of the chosen .osrtup import to this page through
        /// ApplyPageParameters.
        /// </summary>
        public class OsrtupProgrammingParameter : BaseViewModelParameter
        {
            public OsrtupProgrammingParameter(bool isModal, EcgDeviceInfo info) : base(isModal)
            {
                this.Info = info;
            }

            public EcgDeviceInfo Info { get; }
        }

        #endregion OsrtupProgrammingParameter
    }
}
