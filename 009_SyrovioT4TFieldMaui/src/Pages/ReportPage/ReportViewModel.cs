/*
 * Builds the reports page: it reads a driver over the programming popup, loads a report from a
 * picked file, or receives monitoring memory banks, and turns each into a flat list of properties
 * that the page binds to. Driver reads go from OnSelectEcgButtonCommandAsync through the
 * positioning guide or ReadEcgPopup into ReadEcg, which ends in FeatureListUpdated or
 * AreFeaturesUpdated. The report builders write an export file whose path lands in _pathCsvFile
 * and then turn IsExportEnable on. OnExportButtonCommand shares that file. _configuration is
 * cached from configuration-changed events and feeds the monitoring reports and the
 * product-information link.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Helpers;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Pages.ProgrammingInterface;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using ImageButton = Syrovio.T4TField.Maui.Controls.ImageButton;

namespace Syrovio.T4TField.Maui.Pages.ReportPage
{
    public partial class ReportViewModel : HomeViewModel
    {
        private List<ReportFeature> _reportList;
        private List<ReportXmlFeature> _reportFromXmlList;
        private List<MonitoringDataReportFeature> _reportMonitorigDataList;
        /// <summary>
        /// Path of the most recent export file, written by CreateRawFileAsync or
        /// CreateMonitoringDataCsvAsync. Whichever of them finished last sets the file that export
        /// shares.
        /// </summary>
        private string _pathCsvFile;
        private ObservableCollection<FlatReportProperty> _reportFlatList;
        protected readonly IConfigurationDataStore _configurationDataStore;
        private readonly IFileService _fileService;
        /// <summary>
        /// Last configuration received in ShowConfigurationData. The empty ResetConfigurationData
        /// override leaves it set after a reset event.
        /// </summary>
        private IConfiguration _configuration;
        private bool _isExportEnable;
        #region observable properties
        [ObservableProperty]
        public ImageButton readDriverBtn;
        [ObservableProperty]
        public ImageButton readMonitoringBtn;
        #endregion
        #region properties
        public string Report { get; set; }
        public ICommand ExportButtonCommand { get; set; }
        public ICommand OpenOsrturFilePicker { get; set; }
        public ICommand ProductPageCommand { get; set; }
        public ICommand NewConfigurationFromLuminaireCommandReport { get; set; }
        /// <summary>
        /// Report parsed from the last file picked in OnOpenOstrurFilePicker. It is kept apart from
        /// the report read from a driver.
        /// </summary>
        public List<ReportXmlFeature> _reportFromFilePicker { get; set; }
        /// <summary>
        /// Raises a change notification on every set, even for the same instance, so the page
        /// rebinds whenever a report is replaced.
        /// </summary>
        public ObservableCollection<FlatReportProperty> ReportFlatList
        {
            get => _reportFlatList;
            set
            {
                _reportFlatList = value;
                OnPropertyChanged("ReportFlatList");
            }
        }
        public bool IsExportEnable
        {
            get => _isExportEnable;
            set
            {
                _isExportEnable = value;
                OnPropertyChanged("IsExportEnable");
            }
        }
        #endregion
        public ReportViewModel(IFileService fileService, IConfigurationService configurationService,
            ISelectConfigurationUiService selectConfigurationUiService, INavigationService navigationService,
            ILocalizationResourceManager resourceManager, IPopupService popupService,
            IConfigurationDataStore configurationDataStore, IUserDialogs userDialogs, Microsoft.Maui.Storage.IPreferences settings, IKeyService keyService, IInfoUtils infoUtils) :
            base(configurationService, selectConfigurationUiService, navigationService,
                resourceManager, popupService, userDialogs, settings, keyService, infoUtils)
        {
            _configurationDataStore = configurationDataStore;
            _fileService = fileService;

            // Commands and buttons are built here, after the services are stored, so the command
            // handlers can use the injected services.
            InitGUI();
        }

        #region Commands
        /// <summary>
        /// Shares the file at _pathCsvFile with the platform share sheet. Any failure, such as a
        /// missing path or file, turns export off and shows the configuration alert.
        /// </summary>
        private async Task OnExportButtonCommand()
        {
            try
            {
                using (var fileStream = _fileService.GetStreamFromFile(_pathCsvFile))
                {
                    // Reads the whole file into memory and writes the same bytes back to the same
                    // path. Share then gets a file that has been fully written.
                    MemoryStream ms = new MemoryStream();
                    fileStream.CopyTo(ms);
                    var bytes = ms.ToArray();
                    ms.Dispose();
                    File.WriteAllBytes(_pathCsvFile, bytes);
                    var request = new ShareFileRequest
                    {
                        Title = "test share",
                        File = new ShareFile(_pathCsvFile)
                    };
                    await Share.RequestAsync(request);
                }
            }
            catch (Exception)
            {
                // Export stays off after a failure until a later report builder turns it on again.
                IsExportEnable = false;
                await _userDialogs.AlertAsync(AppResources.F_EmailConfigurationNeeded);
            }
        }

        /// <summary>
        /// Opens the link stored in the driver's vendor-specific content. Every path that finds no
        /// usable link ends in the same ErrorNoData alert.
        /// </summary>
        private void OnOpenProductInformationCommand()
        {
            if (_configuration != null)
            {
                if (_configuration.PropertyDictonary.TryGetValue("Bank1:VendorSpecificContent", out EcgProperty additionalLuminaireInfoEcg))
                {
                    // The content format version tells ExtractAdditionalLumInfoFromContentProperty
                    // how to decode the raw vendor bytes into text.
                    ulong contentFormatVersion = _configuration.PropertyDictonary["Bank1:ContentFormatVersion"].Value.IntValue;
                    var additionalLuminaireInfo =
                        ((byte[])additionalLuminaireInfoEcg.Value.ProgrammingValue);
                    string additionalLuminaireInfoAsString =
                        LuminaireInfoFeature.ExtractAdditionalLumInfoFromContentProperty(contentFormatVersion,
                            additionalLuminaireInfo);
                    string url = ExtractUrl(additionalLuminaireInfoAsString);
                    if (string.IsNullOrEmpty(url))
                    {
                        _userDialogs.AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                        return;
                    }

                    // Only absolute URIs are launched, so a relative or malformed value falls
                    // through to the alert.
                    if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                        Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(uri);
                    else
                        _userDialogs.AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                }
                else
                {
                    _userDialogs.AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                }
            }
            else
            {
                _userDialogs.AlertAsync(AppResources.ErrorNoData).GetAwaiter();
            }
        }
        /// <summary>
        /// Loads a report from a user-picked file. It needs storage permission and internet access.
        /// If permission is not granted, nothing is shown.
        /// </summary>
        private async void OnOpenOstrurFilePicker()
        {
            PermissionStatus status = await IoCProvider.Resolve<IPlatformHelpers>().CheckAndRequestStoragePermissions();
            if (status == PermissionStatus.Granted)
            {
                FileResult FilePickerProd = null;
                var IsConnect = Connectivity.NetworkAccess;
                if (IsConnect == NetworkAccess.Internet)
                {
                    // Clears the current selection and flat list first, so a cancelled or failed
                    // pick leaves an empty report rather than the previous one.
                    OnRemoveSelectedECGCommand();

                    try
                    {
                        FilePickerProd = await FilePicker.PickAsync();
                        // A null result means the user cancelled the picker, and nothing more
                        // happens.
                        if (FilePickerProd != null)
                        {
                            string fileName = FilePickerProd.FileName;

                            // The picked stream is copied into memory inside the using block, so
                            // parsing can continue after the platform stream is closed.
                            MemoryStream FilePickerStream = new MemoryStream();
                            using (Stream stream = await FilePickerProd.OpenReadAsync())
                                stream.CopyTo(FilePickerStream);

                            // Parsing runs on a worker task. Result blocks only that worker until
                            // GetReportFromFilePicker finishes, and the memory copy is disposed
                            // after parsing.
                            await Task.Factory.StartNew(() =>
                            {
                                _reportFromFilePicker = ReportFromXmlUtils.Instance.GetReportFromFilePicker(FilePickerStream, fileName).Result;
                                FilePickerStream.Dispose();
                                ReportFlatList = ReportFromXmlUtils.Instance.GetFlatReport(_reportFromFilePicker);
                            });                        
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(nameof(OnOpenOstrurFilePicker), ex);
                        _userDialogs.Alert(AppResources.ErrorNoData);
                    }
                }
                else
                    _userDialogs.Alert(AppResources.F_ConnectionError);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds clearing of the flat report to the base removal. The null-conditional covers the
        /// case where no report has been built yet.
        /// </summary>
        public override void OnRemoveSelectedECGCommand()
        {
            base.OnRemoveSelectedECGCommand();
            ReportFlatList?.Clear();
        }
        /// <summary>
        /// Sets the title and initial button state, and wires all commands.
        /// </summary>
        private void InitGUI()
        {
            Title = new LocalizedString(() => AppResources.F_Reports_title);
            IsExportEnable = false;
            IsOnlyReadEcgBtn = false;

            // Export stays disabled until a report builder has produced a file.
            ExportButtonCommand = new AsyncRelayCommand(OnExportButtonCommand);
            OpenProductInformationCommand = new Command(OnOpenProductInformationCommand);
            OpenOsrturFilePicker = new Command(OnOpenOstrurFilePicker);
            ProductPageCommand = new Command(OnProductPageCommand);
            // This command must exist before ReadDriverBtn is created, because the button stores
            // it as its ChildCommand.
            NewConfigurationFromLuminaireCommandReport = new AsyncRelayCommand(OnSelectEcgButtonCommandAsync);
            ReadDriverBtn = new ImageButton()
            {
                IconLink = "read_ecg.png",
                IsEnabled = true,
                Label = new LocalizedString(() => _resourceManager["F_Report_ReadDriver"]),
                ChildCommand = NewConfigurationFromLuminaireCommandReport
            };
            // The monitoring button reuses the read icon but runs the monitoring read command
            // inherited from the base view model.
            ReadMonitoringBtn = new ImageButton()
            {
                IconLink = "read_ecg.png",
                IsEnabled = true,
                Label = new LocalizedString(() => _resourceManager["F_Report_ReadMonitoring"]),
                ChildCommand = NewMonitoringDataConfigurationFromLuminaireCommand
            };
        }
        #region Select Ecg
        /// <summary>
        /// Starts a driver read once the adapter is ready. If the adapter is not ready, it shows
        /// the adapter-disabled message.
        /// </summary>
        private async Task OnSelectEcgButtonCommandAsync()
        {
            if (CheckIfAdapterIsReady())
            {
                // When uq.Get returns true for IsPositioningGuidePopupShown, the guide is skipped
                // and the read popup opens directly.
                if (uq.Get("IsPositioningGuidePopupShown",
                        default(bool)))
                {
                    await ReadEcgPopup();
                }
                else
                {
                    // The guide page gets ReadEcgPopup as its follow-up action, so the read starts
                    // after the guide.
                    BTGuidePopupParameter btGuidePopupParameter =
                        new BTGuidePopupParameter(true)
                        {
                            Action = ReadEcgPopup
                        };
                    await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView),
                        btGuidePopupParameter,
                        true);
                }
            }
            else
            {
                await _userDialogs.AlertAsync(GetAdapterDisabledMessage());
            }

        }
        /// <summary>
        /// Opens the programming popup in read mode. The popup calls ReadEcg with its own view
        /// model, programming service and cancellation token.
        /// </summary>
        private async Task ReadEcgPopup()
        {
            ProgrammingParameter programmingParameter =
                         new ProgrammingParameter(true)
                         {
                             ProgrammingAction = ReadEcg,
                             Title = new LocalizedString(() => AppResources.F_ProgrammingViewReadingPopupTitle),
                             ProgrammingType = Enum.ProgrammingType.Read
                         };
            await _navigationService.ShowPopupAsync(
                typeof(ProgrammingView),
                programmingParameter);
        }
        /// <summary>
        /// Reads the connected driver and builds the report. It returns true when the device
        /// answered with a valid selector, whether or not a report could be shown. Any exception,
        /// including cancellation and the not-supported exception thrown here, is logged and turns
        /// into false.
        /// </summary>
        private async Task<Boolean> ReadEcg(BaseViewModel vm, IProgrammingService programmingService,
           CancellationToken cancellationToken)
        {
            try
            {
                bool areOnlineServicesAvailable = uq.Get("IsOnlineServicesActive", default(bool));
                string lastUpdateOnlineService = uq.Get("LastUpdateOnlineServices", "");
                Logger.Trace("ReadEcg started");
                // Cancellation is checked between each long step, so a cancel in the popup stops
                // before the next device or service call.
                cancellationToken.ThrowIfCancellationRequested();
                var selector = programmingService.ReadDevice(cancellationToken, true);
                if (selector.IsValid)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    IConfiguration configuration;
                    // The online flag decides whether SelectConfiguration may use online services
                    // to find a configuration for the selector.
                    if (areOnlineServicesAvailable)
                    { configuration = await _selectConfigurationUiService.SelectConfiguration(vm, selector, true); }
                    else
                    { configuration = await _selectConfigurationUiService.SelectConfiguration(vm, selector, false); }
                    
                    cancellationToken.ThrowIfCancellationRequested();
                    // No configuration is reported as an unsupported device only when online
                    // services are on and an update time is stored. The throw is caught below, so
                    // ReadEcg returns false after logging the GTIN and firmware.
                    if (configuration == null && areOnlineServicesAvailable && lastUpdateOnlineService != "")
                    {
                        List<string> fwHw = programmingService.RetrieveGtinFwHw();
                        // RetrieveGtinFwHw is indexed as GTIN first and firmware second.
                        throw new Syrovio.TFTBackend.BaseTypes.Exceptions.DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported + "\nGTIN: " + fwHw[0] + " FW: " + fwHw[1] + "  \n\n" + AppResources.DeviceNotInDDFile, -11);
                    }
                    if(configuration != null)
                    {
                        // With a known configuration, property values are read into the
                        // configuration's properties before the feature list is rebuilt.
                        programmingService.GetPropertyValues(_configurationService.GetConfigurationProperties());
                        await UpdateFeatureList();
                    }
                    else if (await AreFeaturesUpdated())
                    {
                        ReportXmlMetaData reportMetaData = ReportFromXmlUtils.Instance.GetWithoutDDFilesReportInfo();
                        IsECGInfoBoxVisible = true;
                        Gtin = "GTIN: " + selector.Gtin;
                        BasicCode = "Basic Code: " + reportMetaData.RptBasicCode;
                        LuminaireName = reportMetaData.RptLuminaireName;
                        ECGImageSource = "ecg_default.png";
                    }
                    else
                    {                        
                        IsECGInfoBoxVisible = false;
                    }
                    
                    Logger.Trace("ReadEcg success");
                    return true;
                }
                else
                {
                    Logger.Trace("ReadEcg failed");
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Exception("ReadEcg Error", e);
                return false;
            }
        }
        #endregion
        #region Product Page
        private void OnProductPageCommand()
        {
            // Takes the first run of word characters that starts with a nonzero digit. For Gtin
            // "GTIN: 0405", the letters and the leading zero are skipped, which gives "405".
            Regex regex = new Regex(@"([1-9])\w+", RegexOptions.IgnoreCase); // IgnoreCase to handle case changing in GTIN
            var match = regex.Match(Gtin);
            // Launching has to happen on the main thread, so calls from other threads are
            // marshalled there.
            if (MainThread.IsMainThread)
            {
                openOnMainThread(match);
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    openOnMainThread(match);
                });
            }
        }

        private void openOnMainThread(Match match)
        {
            // The Match is appended through its string form, which is the matched text. With no
            // match, that text is empty.
            Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(
                 "https://www.lightingcatalog.example/ds/ecat/com/en/" + match));
        }
        #endregion
        /// <summary>
        /// Clears any selection and report left from an earlier visit before the base start logic
        /// runs.
        /// </summary>
        public override void Start()
        {
            TryRemove();
            base.Start();
        }

        /// <summary>
        /// Runs after a driver read with a known configuration. It rebuilds the report and export
        /// file, then resets the configuration service so the next read starts fresh.
        /// </summary>
        protected override async Task FeatureListUpdated()
        {
            _reportFromXmlList = await ReportFromXmlUtils.Instance.GetReport();
            ReportFlatList = ReportFromXmlUtils.Instance.GetFlatReport(_reportFromXmlList);
            CreateRawFileAsync();
            _configurationService.ResetConfiguration();
        }

        /// <summary>
        /// Same report build as FeatureListUpdated, but without resetting the configuration. It
        /// tells ReadEcg whether any entry was produced. The raw export file is requested even when
        /// the report is empty.
        /// </summary>
        private async Task<bool> AreFeaturesUpdated()
        {            
            _reportFromXmlList = await ReportFromXmlUtils.Instance.GetReport();
            ReportFlatList = ReportFromXmlUtils.Instance.GetFlatReport(_reportFromXmlList);
            CreateRawFileAsync();
            if (_reportFromXmlList.Count == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds the monitoring report from the banks. An empty result alerts the user, resets the
        /// configuration and clears the banks. An empty driver report returns false but leaves the
        /// configuration and banks as they are. Only a full success resets and clears before
        /// returning true.
        /// </summary>
        protected override async Task<bool> AreMonitoringFeaturesUpdated(List<MemoryBank> memoryBanks)
        {
            _reportMonitorigDataList = MonitoringDataReportUtils.Instance.GetReport(_configuration, memoryBanks);
            ReportFlatList = MonitoringDataReportUtils.Instance.GetFlatReport(_reportMonitorigDataList);
            if (_reportMonitorigDataList.Count == 0)
            {
                _userDialogs.Alert(AppResources.ErrorNoData, AppResources.F_DialogProgrammingErrorTitle);
                _configurationService.ResetConfiguration();
                memoryBanks.Clear();
                return false;
            }
            // The monitoring CSV is started without waiting, so export turns on only after that
            // file exists.
            CreateMonitoringDataCsvAsync();
            if ((await ReportFromXmlUtils.Instance.GetReport()).Count == 0)
            {
                return false;
            }
            _configurationService.ResetConfiguration();
            memoryBanks.Clear();
            return true;
        }

        /// <summary>
        /// Builds the monitoring report and writes its CSV only when entries exist. The banks are
        /// cleared in both cases, so the caller's list is always emptied.
        /// </summary>
        protected override void MonitoringDataFeatureListUpdated(List<MemoryBank> memoryBanks)
        {
            _reportMonitorigDataList = MonitoringDataReportUtils.Instance.GetReport(_configuration, memoryBanks);
            ReportFlatList = MonitoringDataReportUtils.Instance.GetFlatReport(_reportMonitorigDataList);
            if (_reportMonitorigDataList.Count == 0)
            {
                _userDialogs.Alert(AppResources.ErrorNoData, AppResources.F_DialogProgrammingErrorTitle);
            }
            else
            {
                CreateMonitoringDataCsvAsync();
            }
            memoryBanks.Clear();
        }
        /// <summary>
        /// The configuration is cached before the base handler runs, so the monitoring report and
        /// product link see it.
        /// </summary>
        public override void ShowConfigurationData(ConfigurationChangedEvent configurationEvent)
        {
            _configuration = configurationEvent.Configuration;
            base.ShowConfigurationData(configurationEvent);
        }
        /// <summary>
        /// The body is empty, so base reset handling is skipped and the page keeps its report and
        /// cached configuration.
        /// </summary>
        public override void ResetConfigurationData(ConfigurationResetEvent configurationEvent)
        {
        }
        private async void CreateCsvAsync()
        {
            if (_reportList == null)
            {
                _reportList = new List<ReportFeature>();
            }

            IsExportEnable = true;
        }
        /// <summary>
        /// Callers do not wait for this method, so _pathCsvFile and IsExportEnable change only when
        /// CreateCsv completes.
        /// </summary>
        private async void CreateMonitoringDataCsvAsync()
        {
            _pathCsvFile = await MonitoringDataReportUtils.Instance.CreateCsv(_reportMonitorigDataList, _configuration);
            IsExportEnable = true;
        }
        private async void CreateCsvFromXmlAsync()
        {
            _pathCsvFile = await ReportFromXmlUtils.Instance.CreateCsv(_reportFromXmlList, _configuration);
            IsExportEnable = true;
        }
        /// <summary>
        /// Stores the raw report file path as the export target. As with the CSV builders, callers
        /// continue before it is set.
        /// </summary>
        private async void CreateRawFileAsync()
        {
            _pathCsvFile = await ReportFromXmlUtils.Instance.CreateRaw();
            IsExportEnable = true;
        }
        /// <summary>
        /// Clears the selection before the base cleanup when the page is torn down.
        /// </summary>
        public override Task Cleanup()
        {
            TryRemove();
            return base.Cleanup();
        }
        /// <summary>
        /// Removing the selection can throw, for example before the base state exists. Any
        /// exception is swallowed, so Start and Cleanup always go on to the base logic.
        /// </summary>
        public void TryRemove()
        {
            try
            {
                OnRemoveSelectedECGCommand();
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
