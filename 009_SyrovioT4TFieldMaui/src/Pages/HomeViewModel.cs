/*
 * View model behind the home page: it shows the info box for the configuration currently selected
 * and starts device reads, QR scanning, opening stored configurations and switching the NFC
 * reader. A device read runs in two steps: a command checks the adapter, optionally opens the
 * positioning guide, then opens the programming popup. That popup calls back into ReadEcg or
 * ReadMonitoringDataEcg with a programming service and a cancellation token. The info box is
 * filled from ConfigurationChangedEvent messages and cleared on ConfigurationResetEvent, both
 * received through the weak messenger. Virtual hooks let subclasses react when the feature list is
 * rebuilt after a read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LocalizationResourceManager.Maui;
using Acr.UserDialogs;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Controls;
using Syrovio.T4TField.Maui.Enum;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Pages.ProgrammingInterface;
using Syrovio.T4TField.Maui.Pages.QrCodeScanner;
using Syrovio.T4TField.Maui.Pages.SearchingBTDevice;
using Syrovio.T4TField.Maui.Pages.SelectOstrup;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Feature;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using ImageButton = Syrovio.T4TField.Maui.Controls.ImageButton;

namespace Syrovio.T4TField.Maui.Pages
{
	public partial class HomeViewModel : ConnectionBaseViewModel
	{
		protected readonly IPopupService _popupService;
		protected readonly IKeyService _keyService;
		protected readonly IUserDialogs _userDialogs;
		protected readonly IConfigurationService _configurationService;
		protected readonly ISelectConfigurationUiService _selectConfigurationUiService;
		protected readonly INavigationService _navigationService;
		protected readonly IFeatureManager _featureManager;

        public string Base64Osrtur;

		string _luminaireName;
		public string LuminaireName
		{
			get => _luminaireName;
			set
			{
				_luminaireName = value;
				OnPropertyChanged();
			}
		}

		string _gtin;
		public string Gtin
		{
			get => _gtin;
			set
			{
				_gtin = value;
				OnPropertyChanged();
			}
		}

		ImageSource ecgImageSource;
		public ImageSource ECGImageSource
		{
			get => ecgImageSource;
			set
			{
				ecgImageSource = value;
				OnPropertyChanged();
			}
		}

		string _basicCode;
		public string BasicCode
		{
			get => _basicCode;
			set
			{
				_basicCode = value;
				OnPropertyChanged();
			}
		}

		string _productInformation;
		public string ProductInformation
		{
			get => _productInformation;
			set
			{
				_productInformation = value;
				OnPropertyChanged();
			}
		}


		bool isECGInfoBoxVisible;
		public bool IsECGInfoBoxVisible
		{
			get
			{
				return isECGInfoBoxVisible;
			}
			set
			{
				isECGInfoBoxVisible = value;
				OnPropertyChanged();
			}
		}

		bool isSelectECGVisible;
		public bool IsSelectECGVisible
		{
			get
			{
				return isSelectECGVisible;
			}
			set
			{
				isSelectECGVisible = value;
				OnPropertyChanged();
			}
		}

		bool isOnlyReadEcgBtn;
		public bool IsOnlyReadEcgBtn
		{
			get
			{
				return isOnlyReadEcgBtn;
			}
			set
			{
				isOnlyReadEcgBtn = value;
				OnPropertyChanged();
			}
		}

		[ObservableProperty]
		public ImageButton addEcgBtn;

		[ObservableProperty]
		public ImageButton readEcgBtn;

		[ObservableProperty]
		public ImageButton openEcgBtn;

		[ObservableProperty]
		public ImageButton qrCodeBtn;

		/// <summary>
		/// Each read of this getter builds a new command instance; InitialiseHomeGui captures one
		/// instance per button, so later reads do not affect the buttons.
		/// </summary>
		public ICommand NewConfigurationFromLuminaireCommand
		{
			get
			{
				return new AsyncRelayCommand(OnSelectEcgButtonCommandAsync);
			}
		}

		public ICommand NewMonitoringDataConfigurationFromLuminaireCommand
		{
			get
			{
				return new AsyncRelayCommand(OnSelectMonitoringDataEcgButtonCommandAsync);
			}
		}

		public ICommand OpenProductionConfigurationsCommand
		{
			get
			{
				return new Command(OnOpenProductionConfigurationsCommand);
			}
		}

		public ICommand RemoveSelectedECGCommand
        {
			get
            {
				return new Command(OnRemoveSelectedECGCommand);
            }
        }

        /// <summary>
        /// Assigned once in InitialiseHomeGui, unlike the neighbouring commands, which are created
        /// on each read.
        /// </summary>
        public ICommand OpenProductInformationCommand { get; set; }

        public ICommand OpenQRReadingCommand
		{
			get
            {
				return new AsyncRelayCommand(OnOpenQRReadingCommand);
			}
        }

        public HomeViewModel(IConfigurationService configurationService, ISelectConfigurationUiService selectConfigurationUiService,
			INavigationService navigationService,
			ILocalizationResourceManager resourceManager, IPopupService popupService, IUserDialogs userDialogs,
			IPreferences settings, IKeyService keyService, IInfoUtils infoUtils) : base(settings, infoUtils, resourceManager)
		{
			// The ?? guards against a missing resource entry, so the title becomes empty instead
			// of null.
			Title = new LocalizedString(() => AppResources.F_Navigation_Home ?? "");
			IsOnlyReadEcgBtn = false;
			_configurationService = configurationService;
			_selectConfigurationUiService = selectConfigurationUiService;
			_userDialogs = userDialogs;
			_popupService = popupService;
			// The feature manager is taken from the IoC container rather than from the constructor
			// arguments, so it must be registered before this view model is built.
			_featureManager = IoCProvider.Resolve<IFeatureManager>();
			_navigationService = navigationService;
			_keyService = keyService;

			// WeakReferenceMessenger holds the recipient weakly, so these registrations do not
			// keep the view model alive; the handlers forward the message payload to the virtual
			// handlers below.
			WeakReferenceMessenger.Default.Register<object, ConfigurationChangedEvent>(this, (r, m) =>
			   {
				   ShowConfigurationData(m);
			   });

			WeakReferenceMessenger.Default.Register<object, ConfigurationResetEvent>(this, (r, m) =>
			   {
				   ResetConfigurationData(m);
			   });

			// Runs last, after all services are assigned, because the buttons it builds read
			// _resourceManager and bind commands that use these services.
			InitialiseHomeGui();
		}

		/// <summary>
		/// Shows the data of the selected configuration in the info box
		/// </summary>
		public virtual void ShowConfigurationData(ConfigurationChangedEvent configurationEvent)
		{
			Logger.Trace("ShowConfigurationData");
			// A null configuration is treated as an unsupported device: the info box stays as it
			// was and only an alert is shown.
			if (configurationEvent.Configuration != null)
			{
				if (configurationEvent.Configuration.ThePicture != null && configurationEvent.Configuration.ThePicture.Length != 0)
				{
					// The factory lambda opens a fresh MemoryStream over the picture bytes each
					// time the image source asks for a stream; an empty or null picture falls back
					// to the bundled default image.
					ECGImageSource = ImageSource.FromStream(() => new MemoryStream(configurationEvent.Configuration.ThePicture));
				}
				else
				{
					ECGImageSource = "ecg_default.png";
				}
				LuminaireName = configurationEvent.Configuration.LuminaireName;
				Gtin = AppResources.F_GTIN + ": " + configurationEvent.Configuration.Gtin;
				BasicCode = AppResources.F_BasicCode + ": " + configurationEvent.Configuration.BasicCode;
				ProductInformation = AppResources.F_ProductInformation;
				// Switches the page from the "select" state to the info box;
				// OnRemoveSelectedECGCommand does the reverse.
				IsSelectECGVisible = false;
				IsECGInfoBoxVisible = true;
				return;
			}
			_userDialogs.Alert(AppResources.ErrorDeviceNotSupported, AppResources.F_DialogProgrammingErrorTitle);
		}

		public virtual void ResetConfigurationData(ConfigurationResetEvent configurationEvent)
		{
			Logger.Trace("ResetConfigurationData");
			// A reset goes through the same path as the user removing the selection, so both leave
			// the same visibility state.
			OnRemoveSelectedECGCommand();
		}

		public override Task Cleanup()
		{
			return base.Cleanup();
		}

		/// <summary>
		/// Reads a device, showing the positioning guide first if it was not shown yet
		/// </summary>
		private async Task OnSelectEcgButtonCommandAsync()
		{
			if (CheckIfAdapterIsReady())
			{
				// When the preference flag is false, the positioning guide opens first and
				// receives ReadEcgPopup as its Action, so the read popup follows the guide instead
				// of opening now.
				if (uq.Get("IsPositioningGuidePopupShown", false))
				{
					await ReadEcgPopup();
				}
				else
				{
					BTGuidePopupParameter guideParameter = new BTGuidePopupParameter(true)
					{
						Action = ReadEcgPopup
					};
					await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView), guideParameter, true);
				}
			}
			else
			{
				await _userDialogs.AlertAsync(GetAdapterDisabledMessage());
			}
		}

		private async Task OnSelectMonitoringDataEcgButtonCommandAsync()
		{
			if (CheckIfAdapterIsReady())
			{
				await ShowPositionGuidePopup();
			}
			else
			{
				await _userDialogs.AlertAsync(GetAdapterDisabledMessage());
			}
		}

		/// <summary>
		/// Same guide-then-popup flow as OnSelectEcgButtonCommandAsync, but the popup it leads to
		/// reads monitoring data.
		/// </summary>
		private async Task ShowPositionGuidePopup()
		{
			if (uq.Get("IsPositioningGuidePopupShown", false))
			{
				await ReadMonitorigDataEcgPopup();
			}
			else
			{
				BTGuidePopupParameter guideParameter = new BTGuidePopupParameter(true)
				{
					Action = ReadMonitorigDataEcgPopup
				};
				await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView), guideParameter, true);
			}
		}

		private async Task ReadEcgPopup()
		{
			// The popup receives ReadEcg as its ProgrammingAction; the popup supplies the view
			// model, programming service and cancellation token when it runs the read.
			ProgrammingParameter programmingParameter = new ProgrammingParameter(true)
			{
				ProgrammingAction = ReadEcg,
				Title = new LocalizedString(() => AppResources.F_ProgrammingViewReadingPopupTitle),
				ProgrammingType = ProgrammingType.Read
			};
			await _navigationService.ShowPopupAsync(typeof(ProgrammingView), programmingParameter);
		}

		private async Task ReadMonitorigDataEcgPopup()
		{
			ProgrammingParameter programmingParameter = new ProgrammingParameter(true)
			{
				ProgrammingAction = ReadMonitoringDataEcg,
				Title = new LocalizedString(() => AppResources.F_ProgrammingViewReadingPopupTitle),
				ProgrammingType = ProgrammingType.Read
			};
			await _navigationService.ShowPopupAsync(typeof(ProgrammingView), programmingParameter);
		}

		/// <summary>
		/// Returns true only after a configuration was selected and its property values were
		/// loaded; an invalid read returns false, and a valid device with no matching configuration
		/// throws DeviceNotSupportedException with code -11.
		/// </summary>
		private async Task<bool> ReadEcg(BaseViewModel vm, IProgrammingService programmingService, CancellationToken cancellationToken)
		{
			Logger.Trace("ReadEcg started");
			cancellationToken.ThrowIfCancellationRequested();
			EcgSelector selector = programmingService.ReadDevice(cancellationToken, true);
			// With the mobile reader on iOS the read must also come from the same device; if that
			// check fails, the else-if below is not evaluated and the method falls through to
			// return false.
			if (DeviceInfo.Platform == DevicePlatform.iOS && GetCurrentNFCInterfaceType() == NfcReaderType.Mobile)
			{
				if (selector.IsValid && programmingService.IsSameDevice())
				{
					cancellationToken.ThrowIfCancellationRequested();
					// The token is checked before and after the awaited selection, so a cancel
					// during selection stops the method before it loads property values.
					IConfiguration configuration = await _selectConfigurationUiService.SelectConfiguration(vm, selector, true);
					cancellationToken.ThrowIfCancellationRequested();
					if (configuration == null)
					{
						// The message uses element 0 as the GTIN and element 1 as the firmware, so
						// RetrieveGtinFwHw must return at least two entries here.
						List<string> deviceInfo = programmingService.RetrieveGtinFwHw();
						throw new DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported + "\nGTIN: " + deviceInfo[0] + " FW: " + deviceInfo[1] + "  \n\n" + AppResources.DeviceNotInDDFile, -11);
					}
					// Property values are loaded only after SelectConfiguration has set the
					// configuration, because GetConfigurationProperties is read from the
					// configuration service at this point.
					programmingService.GetPropertyValues(_configurationService.GetConfigurationProperties());
					await UpdateFeatureList();
					Logger.Trace("ReadEcg success");
					return true;
				}
			}
			else if (selector.IsValid)
			{
				cancellationToken.ThrowIfCancellationRequested();
				IConfiguration configuration = await _selectConfigurationUiService.SelectConfiguration(vm, selector, true);
				cancellationToken.ThrowIfCancellationRequested();
				if (configuration == null)
				{
					List<string> deviceInfo = programmingService.RetrieveGtinFwHw();
					throw new DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported + "\nGTIN: " + deviceInfo[0] + " FW: " + deviceInfo[1] + "  \n\n" + AppResources.DeviceNotInDDFile, -11);
				}
				programmingService.GetPropertyValues(_configurationService.GetConfigurationProperties());
				await UpdateFeatureList();
				Logger.Trace("ReadEcg success");
				return true;
			}
			Logger.Trace("ReadEcg failed");
			return false;
		}

		/// <summary>
		/// Unlike ReadEcg, a missing configuration is not always an error: the method throws only
		/// when online services are active and have a recorded last update, and otherwise shows
		/// data from the report metadata.
		/// </summary>
		private async Task<bool> ReadMonitoringDataEcg(BaseViewModel vm, IProgrammingService programmingService, CancellationToken cancellationToken)
		{
			bool areOnlineServicesAvailable = uq.Get("IsOnlineServicesActive", false);
			string lastUpdateOnlineService = uq.Get("LastUpdateOnlineServices", "");
			Logger.Trace("ReadEcg started");
			cancellationToken.ThrowIfCancellationRequested();
			EcgSelector selector = programmingService.ReadDevice(cancellationToken, true);
			// The monitoring memory banks are fetched right after the read and before the validity
			// check, so both branches below work on the same snapshot.
			List<MemoryBank> memoryBanks = programmingService.GetReportMonitoringBankData();
			if (selector.IsValid)
			{
				cancellationToken.ThrowIfCancellationRequested();
				// The last argument is false here and true in ReadEcg; its meaning lies in the
				// selection service.
				IConfiguration configuration = await _selectConfigurationUiService.SelectConfiguration(vm, selector, false);
				cancellationToken.ThrowIfCancellationRequested();
				// Example: online services active and last update "x" → throws; online services
				// inactive, or last update "" → continues to the fallback branch below.
				if (configuration == null && areOnlineServicesAvailable && lastUpdateOnlineService != "")
				{
					List<string> deviceInfo = programmingService.RetrieveGtinFwHw();
					throw new DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported + "\nGTIN: " + deviceInfo[0] + " FW: " + deviceInfo[1] + "  \n\n" + AppResources.DeviceNotInDDFile, -11);
				}
				if (configuration != null)
				{
					programmingService.GetPropertyValues(_configurationService.GetConfigurationProperties());
					UpdateMonitoringDataFeatureList(memoryBanks);
				}
				else
				{
					// The base hook always returns true, so without an override the info box is
					// filled from the report metadata; an override returning false hides it.
					if (await AreMonitoringFeaturesUpdated(memoryBanks))
					{
						ReportXmlMetaData reportInfo = ReportFromXmlUtils.Instance.GetWithoutDDFilesReportInfo();
						IsECGInfoBoxVisible = true;
						// Labels here are fixed English text, while ShowConfigurationData uses
						// localized labels.
						Gtin = "GTIN: " + selector.Gtin.ToString();
						BasicCode = "Basic Code: " + reportInfo.RptBasicCode;
						LuminaireName = reportInfo.RptLuminaireName;
						ECGImageSource = "ecg_default.png";
					}
					else
					{
						IsECGInfoBoxVisible = false;
					}
					// Runs after the info box is filled, so in this branch no configuration stays
					// selected even though data is shown.
					_configurationService.ResetConfiguration();
				}
				Logger.Trace("ReadEcg success");
				return true;
			}
			Logger.Trace("ReadEcg failed");
			return false;
		}

		/// <summary>
		/// Rebuilds the feature list, then awaits the hook, so overrides always see the updated
		/// list.
		/// </summary>
		public async Task UpdateFeatureList()
		{
			_featureManager.UpdateFeatureList();
			await FeatureListUpdated();
		}

		/// <summary>
		/// Synchronous counterpart of UpdateFeatureList that passes the memory banks read during
		/// the monitoring read to its hook.
		/// </summary>
		private void UpdateMonitoringDataFeatureList(List<MemoryBank> memoryBanks)
		{
			_featureManager.UpdateFeatureList();
			MonitoringDataFeatureListUpdated(memoryBanks);
		}

		/// <summary>
		/// Extension point for subclasses; the base does nothing.
		/// </summary>
		protected virtual Task FeatureListUpdated()
		{
			return Task.CompletedTask;
		}

		protected virtual Task<bool> AreMonitoringFeaturesUpdated(List<MemoryBank> memoryBanks)
		{
			return Task.FromResult(true);
		}

		protected virtual void MonitoringDataFeatureListUpdated(List<MemoryBank> memoryBanks)
		{
		}

		/// <summary>
		/// async void: the navigation is awaited inside, but the command that calls this cannot
		/// observe when it finishes or whether it fails.
		/// </summary>
		private async void OnOpenProductionConfigurationsCommand()
		{
			await _navigationService.NavigateToPageAsync(typeof(SelectOstrupView), null, true);
		}

		public virtual void OnRemoveSelectedECGCommand()
		{
			IsSelectECGVisible = true;
			IsECGInfoBoxVisible = false;
		}

		/// <summary>
		/// Here GUI settings for HomeView are initialized
		/// </summary>
		private void InitialiseHomeGui()
        {
			OpenProductInformationCommand = new Command(OnOpenProductInformationCommand);
			// AddEcgBtn and ReadEcgBtn are both bound to NewConfigurationFromLuminaireCommand, so
			// they start the same read flow.
			AddEcgBtn = new ImageButton()
			{
				IconLink = "add.png",
				IsEnabled = true,
				Label = new LocalizedString(() => _resourceManager["F_New"]),
				ChildCommand = NewConfigurationFromLuminaireCommand
			};

			OpenEcgBtn = new ImageButton()
			{
				IconLink = "open_ecg.png",
				IsEnabled = true,
				Label = new LocalizedString(() => _resourceManager["F_Open"]),
				ChildCommand = OpenProductionConfigurationsCommand
			};

			QrCodeBtn = new ImageButton()
			{
				IconLink = "qrcode.png",
				IsEnabled = true,
				Label = new LocalizedString(() => _resourceManager["F_GetQR"]),
				ChildCommand = OpenQRReadingCommand				// sets Command when ImageButton will be pressed
			};

			ReadEcgBtn = new ImageButton()
			{
				IconLink = "read_ecg.png",
				IsEnabled = true,
				Label = new LocalizedString(() => _resourceManager["F_Read"]),
				ChildCommand = NewConfigurationFromLuminaireCommand
			};

			// Start state: the select area is shown and the info box is hidden until a
			// ConfigurationChangedEvent arrives.
			IsECGInfoBoxVisible = false;
			IsSelectECGVisible = true;
        }

		/// <summary>
		/// This Command will call Browser to open Ecat Webseite fur further information about the manufactured device
		/// </summary>
		public ICommand ProductPageCommand
        {
			get
            {
				return new Command(OnProductPageCommand);
            }
        }

		/// <summary>
		/// Called from ProductPageCommand
		/// we need to be sure that Method is calld from Main Thread
		/// but because the method is not async we for now just run on Main Thread with MainThread.BeginInvokeOnMainThread
		/// but maybe we need to improve this and don't block so long
		/// </summary>
		private void OnProductPageCommand()
		{
			// The pattern matches from the first digit 1–9 through the following word characters.
			// Example: if Gtin is "GTIN: 04012345678901" and the label has no such digit, the
			// match is "4012345678901", with the leading zero dropped.
			Regex regex = new Regex(@"([1-9])\w+", RegexOptions.IgnoreCase);
			// Gtin must be non-null here, because Regex.Match throws on a null input.
			Match match = regex.Match(Gtin);
			if (MainThread.IsMainThread)
			{
				openOnMainThread(match);
			}
			else
			{
				// Queues the launch on the UI thread and returns at once; the match was computed
				// beforehand, so only the launch runs there.
				MainThread.BeginInvokeOnMainThread(() =>
				{
					openOnMainThread(match);
				});
			}
		}

		private void openOnMainThread(Match match)
        {
			// Concatenating a Match uses its Value, which is empty when nothing matched, so the
			// page path then ends at the base address.
			Launcher.OpenAsync("https://www.lighting-vendor.example/ds/ecat/com/en/" + match);
		}
		

		/// <summary>
		/// After clicking the "QR Code" button this Command is called to call another fragment view and to start the qr reader
		/// </summary>
		private async Task OnOpenQRReadingCommand()
        {
			await _navigationService.NavigateToPageAsync(typeof(QrCodeScannerView), null, true);
		}

		/// <summary>
		/// Opens the product information
		/// </summary>
		private void OnOpenProductInformationCommand()
        {
			// Only the vendor-specific content property is checked; ContentFormatVersion is then
			// read with the indexer, so it must exist whenever the content property does.
			if (_configurationService.GetConfigurationPropertyDictionary().TryGetValue("Bank1:VendorSpecificContent", out var contentProperty))
			{
				var contentFormatVersion = _configurationService.GetConfigurationPropertyDictionary()["Bank1:ContentFormatVersion"].Value.IntValue;
				// The programming value is cast directly to a byte array, so the property must
				// carry raw bytes.
				var vendorSpecificContent = (byte[])contentProperty.Value.ProgrammingValue;

				var additionalLumInfo = LuminaireInfoFeature.ExtractAdditionalLumInfoFromContentProperty(contentFormatVersion, vendorSpecificContent);
				string url = ExtractUrl(additionalLumInfo);
				if(String.IsNullOrEmpty(url))
                {
					// The alert task is not awaited; the method returns at once after starting it.
					_userDialogs.AlertAsync(AppResources.ErrorNoData);
					return;
				}
				Launcher.OpenAsync(url);
			}
			else
            {	
				_userDialogs.AlertAsync(AppResources.ErrorNoData);
			}
			
		}

		/// <summary>
		/// Extract the url from AdditionalLumInfo
		/// </summary>
		/// <param name="additionalLumInfo">product information</param>
		/// <returns>extracted url , empty if no url could be extracted</returns>
		protected string ExtractUrl(string additionalLumInfo)
        {
			// Only the first space-separated token after trimming is used; the rest of the text is
			// ignored. Example: "abc def" gives "abc", which is not an absolute URI, so "" is
			// returned.
			string[] data = additionalLumInfo.Trim().Split(' ');

			if (data.Length >= 1)
            {
				string url = data[0];
				// Relative or malformed first tokens are rejected, so the caller only passes
				// absolute URIs to the launcher.
				if(!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
					return "";
                }
                return url;
            }
			return "";
        }

		#region Channel
		/// <summary>
		/// The toolkit generates a command from this method with the "On" prefix removed:
		/// OpenSearchBTDeviceViewCommand.
		/// </summary>
		[RelayCommand]
		public async void OnOpenSearchBTDeviceView()
		{
			await _navigationService.NavigateToPageAsync(typeof(SearchingBTDeviceView), null, true);
		}

		/// <summary>
		/// This function is called when the settings icon for NFC reader changes in the channels buttons. It changes the 
		/// NFC reader to other NFC reader (mobile NFC to bluetooth or bluetooth NFC to mobile NFC).
		/// </summary>
		[RelayCommand]
		public void OnNFCReaderSwith()
		{
			// Android always toggles; iOS toggles only when the NFC preference flag is set, and
			// other platforms do nothing.
			if (DeviceInfo.Platform == DevicePlatform.Android)
			{
				NfcReaderType currentNFCInterface = GetCurrentNFCInterfaceType();
				// Bluetooth switches to Mobile; any other current value switches to Bluetooth.
				NfcReaderType newNFCInterface = (currentNFCInterface == NfcReaderType.Bluetooth) ? NfcReaderType.Mobile :
					NfcReaderType.Bluetooth;

				if (newNFCInterface == NfcReaderType.Mobile)
				{
					IMobileNfcReader? mobileNfc = null;
					// If the target reader is not registered, the method logs and returns before
					// the event, the preference and the notification area change, so the current
					// reader stays in effect.
					if (!IoCProvider.TryResolve(out mobileNfc) || mobileNfc == null)
					{
						Logger.TaggedTrace("HomeViewModel.OnNFCReaderSwithCommand", "Trying to set mobile NFC but it is not available.");
						return;
					}
				}
				else if (newNFCInterface == NfcReaderType.Bluetooth)
				{
					IBluetoothReader? blReader = null;
					if (!IoCProvider.TryResolve(out blReader) || blReader == null)
					{
						Logger.TaggedTrace("HomeViewModel.OnNFCReaderSwithCommand", "Trying to set bluetooth NFC but it is not available.");
						return;
					}
				}

				// The change event is sent before the new choice is stored and the notification
				// area is refreshed.
				WeakReferenceMessenger.Default.Send(new OnNfcReaderChangedEvent(this, newNFCInterface));

				uq.Set("NFCSelectedInterface", (int)newNFCInterface);
				RefreshNotificationArea();
			}
			else if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				NfcReaderType currentNFCInterface = GetCurrentNFCInterfaceType();
				NfcReaderType newNFCInterface = (currentNFCInterface == NfcReaderType.Bluetooth) ? NfcReaderType.Mobile :
					NfcReaderType.Bluetooth;

				// When this flag is false, the iOS branch leaves the reader unchanged and logs
				// nothing.
				bool enableNFC = uq.Get("IsEnableNFCActive", false);
				if (true == enableNFC)
				{
					if (newNFCInterface == NfcReaderType.Mobile)
					{
						IMobileNfcReader? mobileNfc = null;
						if (!IoCProvider.TryResolve(out mobileNfc) || mobileNfc == null)
						{
							Logger.TaggedTrace("HomeViewModel.OnNFCReaderSwithCommand", "Trying to set mobile NFC but it is not available.");
							return;
						}
					}
					else if (newNFCInterface == NfcReaderType.Bluetooth)
					{
						IBluetoothReader? blReader = null;
						if (!IoCProvider.TryResolve(out blReader) || blReader == null)
						{
							Logger.TaggedTrace("HomeViewModel.OnNFCReaderSwithCommand", "Trying to set bluetooth NFC but it is not available.");
							return;
						}
					}

					WeakReferenceMessenger.Default.Send(new OnNfcReaderChangedEvent(this, newNFCInterface));

					uq.Set("NFCSelectedInterface", (int)newNFCInterface);
					RefreshNotificationArea();
				}
			}
		}
		#endregion Channel
	}

}
