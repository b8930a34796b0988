/*
 * Builds the report screen from data read off a luminaire or from a picked file, shows it as a
 * flat list and lets the user share a generated file. FeatureListUpdated and
 * MonitoringDataFeatureListUpdated turn the current data into ReportFlatList and start writing a
 * file whose path lands in _pathCsvFile. Once that write finishes, IsExportEnable turns true and
 * ExportButtonCommand can share the file. ShowConfigurationData keeps the latest configuration,
 * which the monitoring report and the product information command read. Start, Cleanup and the
 * file picker clear the previous report first through OnRemoveSelectedECGCommand, which also
 * disables export.
 */
using MvvmCross.Commands;
using Syrovio.T4TField.Resources;
using Syrovio.T4TField.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;

using Xamarin.Essentials;
using FileSystem = Xamarin.Essentials.FileSystem;
using MvvmCross;
using Syrovio.T4TField.Contracts;
using Syrovio.T4TField.Helpers;
using Plugin.Settings.Abstractions;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.MemoryService.Contracts;
using Syrovio.TFTBackend.PersistenceService;
using Acr.UserDialogs;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.MemoryService;
using Constants = Syrovio.T4TField.Utils.Constants;
using Permissions = Plugin.Permissions.Abstractions.Permission;
using Syrovio.TFTBackend.FileService.Contracts;
using MvvmCross.Plugin.Email;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.Messaging.Events;

namespace Syrovio.T4TField.ViewModels
{
    public class ReportViewModel : HomeViewModel
    {
        /// <summary>
        /// List of Features.
        /// </summary>
        private List<ReportFeature> _reportList;

        /// <summary>
        /// Report built from the XML utilities in FeatureListUpdated; CreateCsvFromXmlAsync reads
        /// it together with the stored configuration.
        /// </summary>
        private List<ReportXmlFeature> _reportFromXmlList;

        /// <summary>
        /// Monitoring report built in MonitoringDataFeatureListUpdated; when it comes back empty,
        /// no file is written and a no-data alert is shown instead.
        /// </summary>
        private List<MonitoringDataReportFeature> _reportMonitorigDataList;

        /// <summary>
        /// Full path of Device information file.
        /// </summary>
        private string _pathCsvFile;

        /// <summary>
        /// TabbedPage Report content list.
        /// </summary>
        public ObservableCollection<FlatReportProperty> reportFlatList;

        /// <summary>
        /// Mail service.
        /// </summary>
        private IMvxComposeEmailTaskEx _mailService;

        /// <summary>
        /// FileService.
        /// </summary>
        private IFileService _fileService;

        /// <summary>
        /// Last configuration received through ShowConfigurationData; it is null until the first
        /// such event, and it is kept when a reset event arrives because ResetConfigurationData
        /// does nothing.
        /// </summary>
        private IConfiguration configuration;

        public string Report { get; set; }

        /// <summary>
        /// Export button command.
        /// </summary>
        public ICommand ExportButtonCommand { get; set; }

        /// <summary>
        /// Open Ostrux File picker command.
        /// </summary>
        public ICommand OpenOsrturFilePicker { get; set; }

        /// <summary>
        /// Export button command.
        /// </summary>
        private async Task OnExportButtonCommand()
        {
            try
            {
                // Reads the file at _pathCsvFile through the file service into a byte array,
                // writes those bytes to the same path with File.WriteAllBytes, then hands that
                // path to the platform share sheet.
                using (Stream fileStream = _fileService.GetStreamFromFile(_pathCsvFile))
                {
                    MemoryStream ms = new MemoryStream();
                    fileStream.CopyTo(ms);
                    byte[] byts = ms.ToArray();
                    ms.Dispose();
                    File.WriteAllBytes(_pathCsvFile, byts);
                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = "test share",
                        File = new ShareFile(_pathCsvFile)
                    });
                }
            }
            catch (Exception)
            {
                // Any failure while reading, writing or sharing turns export off until a newly
                // created file sets it true again, then shows the email configuration alert.
                IsExportEnable = false;
                await _userDialogs.AlertAsync(AppResources.F_EmailConfigurationNeeded);
            }
        }

        private void OnOpenProductInformationCommand()
        {
            // Nothing is opened unless the configuration holds the vendor specific content
            // property; without it the no-data alert is raised. None of the alerts in this method
            // are awaited.
            if (configuration.PropertyDictonary.TryGetValue("Bank1:VendorSpecificContent", out var prop))
            {
                // The content format version selects which slice of the vendor content is read. It
                // is read with the indexer, so this key must exist whenever the vendor content key
                // does.
                var format = (int)configuration.PropertyDictonary["Bank1:ContentFormatVersion"].Value.IntValue;

                switch (format)
                {
                    // This format value shows the no-data alert without reading the content at
                    // all.
                    case 65535:
                        {
                            Mvx.IoCProvider.Resolve<IUserDialogs>().AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                            break;
                        }
                    case 0:
                        {
                            // The two numbers passed to ReadAdditionalLunimaireInfoProperty differ
                            // per format: 42 and 0 here, 25 and 16 for format 2, 60 and 41 for
                            // format 3. The result is run through ConvertHex before use.
                            var data = ReadAdditionalLunimaireInfoProperty(prop.Value.ProgrammingValue, 42, 0);
                            var uriToHex = ConvertHex(data);
                            // Empty content or an empty conversion gives the no-data alert.
                            // Otherwise the string is opened only if it parses as an absolute URI;
                            // a relative or malformed string gives the alert again.
                            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(uriToHex))
                                Mvx.IoCProvider.Resolve<IUserDialogs>().AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                            else if (Uri.TryCreate(uriToHex, UriKind.Absolute, out var uri))
                            {
                                Launcher.OpenAsync(uri);
                            }
                            else
                                Mvx.IoCProvider.Resolve<IUserDialogs>().AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                            break;
                        }
                    case 2:
                        {
                            var data = ReadAdditionalLunimaireInfoProperty(prop.Value.ProgrammingValue, 25, 16);
                            var uriToHex = ConvertHex(data);
                            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(uriToHex))
                                Mvx.IoCProvider.Resolve<IUserDialogs>().AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                            else
                            {
                                // Formats 2 and 3 build the Uri with its constructor instead of
                                // TryCreate, and the launch is not awaited.
                                Launcher.OpenAsync(new Uri(uriToHex));
                            }
                            break;
                        }
                    case 3:
                        {
                            var data = ReadAdditionalLunimaireInfoProperty(prop.Value.ProgrammingValue, 60, 41);
                            var uriToHex = ConvertHex(data);
                            if (string.IsNullOrEmpty(data) || string.IsNullOrEmpty(uriToHex))
                                Mvx.IoCProvider.Resolve<IUserDialogs>().AlertAsync(AppResources.ErrorNoData).GetAwaiter();
                            else
                            {
                                Launcher.OpenAsync(new Uri(uriToHex));
                            }
                            break;
                        }
                    case 1:
                        {
                            // Format 1 leaves the screen unchanged and shows no alert.
                            break;
                        }
                }
            }
            else
                Mvx.IoCProvider.Resolve<IUserDialogs>().AlertAsync(AppResources.ErrorNoData).GetAwaiter();
        }

        /// <summary>
        /// Report parsed from the last picked file; it is assigned from the background task started
        /// in OnOpenOstrurFilePicker.
        /// </summary>
        public List<ReportXmlFeature> _reportFromFilePicker { get; set; }

        private async void OnOpenOstrurFilePicker()
        {
            // Without storage permission the method returns with no message. With permission, an
            // internet connection is also required before the picker opens.
            bool isPermissionGranted = await PermissionUtils.Instance.CheckPermissionStatus(Permissions.Storage);

            var networkAccess = Connectivity.NetworkAccess;

            if (isPermissionGranted)
            {
                // test if there is a valid network
                if (networkAccess == NetworkAccess.Internet)
                {
                    // Clears the current report and disables export before the picker opens, so a
                    // cancelled pick leaves an empty list.
                    OnRemoveSelectedECGCommand();
                    try
                    {
                        FileResult result = await FilePicker.PickAsync(null);

                        if (result != null)
                        {
                            string Text = result.FileName;
                            // The picked file is copied into memory so the picker's stream can be
                            // closed at once. The copy is handed to the background parse, which
                            // disposes it after reading.
                            MemoryStream FilePickerStream = new MemoryStream();

                            using (Stream stream = await result.OpenReadAsync())
                                stream.CopyTo(FilePickerStream);

                            // Parsing runs in a task that is not awaited, so this method returns
                            // before ReportFlatList is filled. The .Result call blocks that task,
                            // not the caller.
                            Task.Factory.StartNew(() =>
                            {
                                _reportFromFilePicker = ReportFromXmlUtils.Instance.GetReportFromFilePicker(FilePickerStream, Text).Result;
                                FilePickerStream.Dispose();
                                ReportFlatList = ReportFromXmlUtils.Instance.GetFlatReport(_reportFromFilePicker);
                            });
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors raised while picking or copying the file end here with a debug
                        // trace and the no-data alert.
                        System.Diagnostics.Debug.WriteLine(ex);
                        _userDialogs.Alert(AppResources.ErrorNoData);
                    }

                }
                else
                {
                    _userDialogs.Alert(AppResources.F_ConnectionError);
                }
            }
        }

        /// <summary>
        /// After the base clearing, empties the shown report in place and turns export off. The
        /// null check covers the time before any report has been built.
        /// </summary>
        public override void OnRemoveSelectedECGCommand()
        {
            base.OnRemoveSelectedECGCommand();
            ReportFlatList?.Clear();
            IsExportEnable = false;
        }

       



        /// <summary>
        /// Report Flat Product information list tabbed object.
        /// </summary>
        public ObservableCollection<FlatReportProperty> ReportFlatList
        {
            get { return reportFlatList; }
            set
            {
                reportFlatList = value;
                // Replacing the collection needs this notification; a Clear on the existing
                // collection is announced by the collection itself.
                RaisePropertyChanged(() => ReportFlatList);
            }
        }

        /// <summary>
        /// Export button enable flag.
        /// </summary>
        private bool isExportEnable;

        /// <summary>
        /// Both buttons are built once in InitGUI and exposed read-only; their labels are set again
        /// in OnLanguageChanged.
        /// </summary>
        private ImageButton readDriverBtn;
        private ImageButton readMonitoringBtn;

        public bool IsExportEnable
        {
            get { return isExportEnable; }
            set
            {
                isExportEnable = value;
                RaisePropertyChanged(() => IsExportEnable);
            }
        }

        public ImageButton ReadDriverBtn => readDriverBtn;

        public ImageButton ReadMonitoringBtn => readMonitoringBtn;

        /// <summary>
        /// Keeps the services the base does not take, then InitGUI sets the title, commands and
        /// buttons, so the commands exist before the view binds.
        /// </summary>
        public ReportViewModel(IFileService fileService,
                                IMvxComposeEmailTaskEx mailService,
                                IConfigurationService configurationService,
                                ISelectConfigurationUiService selectConfigurationUiService,
                                IUserDialogs dialog,
                                ISettings settings,
                                IKeyService keyService)
                                : base(configurationService, selectConfigurationUiService, dialog, settings, keyService)
        {
            _fileService = fileService;
            _mailService = mailService;

            InitGUI();
        }

        private void InitGUI()
        {
            Title = AppResources.F_Reports_title;
            IsExportEnable = false;
            IsOnlyReadEcgBtn = false;

            ExportButtonCommand = new MvxAsyncCommand(OnExportButtonCommand);
            OpenProductInformationCommand = new MvxCommand(OnOpenProductInformationCommand);
            OpenOsrturFilePicker = new MvxCommand(OnOpenOstrurFilePicker);

            // Both buttons share one icon. The driver button runs
            // NewConfigurationFromLuminaireCommand and the monitoring button runs
            // NewMonitoringDataConfigurationFromLuminaireCommand.
            readDriverBtn = new ImageButton();
            readDriverBtn.IconLink = "ReadECG.png";
            readDriverBtn.Label = AppResources.F_Report_ReadDriver;
            readDriverBtn.OnClickButton = NewConfigurationFromLuminaireCommand;

            readMonitoringBtn = new ImageButton();
            readMonitoringBtn.IconLink = "ReadECG.png";
            readMonitoringBtn.Label = AppResources.F_Report_ReadMonitoring;
            readMonitoringBtn.OnClickButton = NewMonitoringDataConfigurationFromLuminaireCommand;
        }


        public override void Start()
        {
            // Clears any report left from an earlier visit before the base start runs.
            TryRemove();

            base.Start();
        }

        protected override void FeatureListUpdated()
        {
            _reportFromXmlList = ReportFromXmlUtils.Instance.GetReport();
            ReportFlatList = ReportFromXmlUtils.Instance.GetFlatReport(_reportFromXmlList);

            // CreateRawFileAsync is async void, so it returns at its first await;
            // ResetConfiguration below therefore runs before _pathCsvFile is set and export is
            // enabled.
            CreateRawFileAsync();

            _configurationService.ResetConfiguration();
        }


        protected override void MonitoringDataFeatureListUpdated()
        {
            // Reads the configuration stored by ShowConfigurationData.
            _reportMonitorigDataList = MonitoringDataReportUtils.Instance.GetReport(configuration);
            ReportFlatList = MonitoringDataReportUtils.Instance.GetFlatReport(_reportMonitorigDataList);
            // With no monitoring entries the user gets the no-data alert and no file is created,
            // so export stays as an earlier step left it.
            if (_reportMonitorigDataList.Count == 0)
            {
                _userDialogs.Alert(AppResources.ErrorNoData, title: AppResources.F_DialogProgrammingErrorTitle);
            }
            else
            {
                CreateMonitoringDataCsvAsync();
            }
            _configurationService.ResetConfiguration();
        }


        public override void ShowConfigurationData(ConfigurationChangedEvent configurationEvent)
        {
            // Stored before the base handler runs, so anything the base starts from here already
            // sees the new configuration.
            configuration = configurationEvent.Configuration;
            base.ShowConfigurationData(configurationEvent);
        }


        /// <summary>
        /// The empty override keeps the base reset handling from running, so the current report and
        /// configuration stay on screen.
        /// </summary>
        public override void ResetConfigurationData(ConfigurationResetEvent configurationEvent)
        {
            //Do nothing
        }


        /// <summary>
        /// Only makes sure _reportList exists and enables export; it does not set _pathCsvFile.
        /// </summary>
        private async void CreateCsvAsync()
        {
            if (_reportList == null)
            {
                _reportList = new List<ReportFeature>();
            }

            IsExportEnable = true;
        }

        /// <summary>
        /// The new file's path replaces _pathCsvFile before export is enabled, so a share after
        /// this point uses the new file.
        /// </summary>
        private async void CreateMonitoringDataCsvAsync()
        {
            _pathCsvFile = await MonitoringDataReportUtils.Instance.CreateCsv(_reportMonitorigDataList, configuration);
            IsExportEnable = true;
        }

        private async void CreateCsvFromXmlAsync()
        {
            _pathCsvFile = await ReportFromXmlUtils.Instance.CreateCsv(_reportFromXmlList, configuration);
            IsExportEnable = true;
        }

        private async void CreateRawFileAsync()
        {
            _pathCsvFile = await ReportFromXmlUtils.Instance.CreateRaw();
            IsExportEnable = true;
        }


        public override Task Cleanup()
        {
            TryRemove();
            return base.Cleanup();
        }

        /// <summary>
        /// Exceptions from clearing are swallowed so that Start and Cleanup continue.
        /// </summary>
        public void TryRemove()
        {
            try
            {
                OnRemoveSelectedECGCommand();
            }
            catch (Exception)
            { }
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // The labels were copied from the resources once, so they are set again here to pick
            // up the new language.
            readDriverBtn.Label = AppResources.F_Report_ReadDriver;
            readMonitoringBtn.Label = AppResources.F_Report_ReadMonitoring;
        }
    }
}
