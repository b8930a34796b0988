/*
 * Builds the app's root flyout shell, with a menu flyout and a detail area holding the home view
 * inside a navigation page, and tracks whether the phone's NFC or a Bluetooth reader is active. At
 * construction and on every appearance it reads the stored reader type from preferences and
 * broadcasts it as an OnNfcReaderChangedEvent. The page also listens for that event: it points the
 * communication proxy at the Bluetooth reader when that type is chosen, and updates the bound
 * interface name and icon. Each appearance also reloads the liability and online-services flags
 * and pushes those views in turn. The event subscription is dropped on disappearing and restored
 * on appearing.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages.About;
using Syrovio.T4TField.Maui.Pages.BasicHome;
using Syrovio.T4TField.Maui.Pages.ChangeLanguage;
using Syrovio.T4TField.Maui.Pages.Liability;
using Syrovio.T4TField.Maui.Pages.OnlineService;
using Syrovio.T4TField.Maui.Services;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend.BluetoothService;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using NfcReaderType = Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType;
using Rectangle = Microsoft.Maui.Graphics.Rect;


namespace Syrovio.T4TField.Maui.Pages
{
    public class MainFlyoutPage : FlyoutPage
    {
        private readonly INavigationService _navigationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IInfoUtils _infoUtils;

        private readonly IPreferences _settings;
        private readonly ILocalizationResourceManager _resourceManager;
        /// <summary>
        /// Both popup flags are reloaded from preferences in OnAppearing, so these initial values
        /// only matter until the page first appears.
        /// </summary>
        private bool _isLiabilityPopupShown = false;
        private bool _isOnlineServicesPopupShown = false;
        private string _nfcInterfaceName;
        private string _nfcInterfaceIcon;
        /// <summary>
        /// The 'as' cast leaves this null if the container's IBluetoothReader is not a
        /// BluetoothNfcReader.
        /// </summary>
        private BluetoothNfcReader? blReader;
        public LocalizedString CurrentCulture { get; }
        /// <summary>
        /// Set once by CheckIfEnableVisible: true on iOS, false on Android, otherwise left false;
        /// it is a plain property, so changing it later does not notify bindings.
        /// </summary>
        public bool OnDeviceChangeVisibility { get; set; }
        /// <summary>
        /// Raises OnPropertyChanged so bound labels refresh when RegisterBluetoothReader changes
        /// the interface.
        /// </summary>
        public string NFCInterfaceName
        {
            get => _nfcInterfaceName;
            set
            {
                _nfcInterfaceName = value;
                OnPropertyChanged(nameof(NFCInterfaceName));
            }
        }
        public string NFCInterfaceIcon
        {
            get => _nfcInterfaceIcon;
            set
            {
                _nfcInterfaceIcon = value;
                OnPropertyChanged(nameof(NFCInterfaceIcon));
            }
        }


        public MainFlyoutPage(INavigationService navigationService, IUserDialogs userDialogs, IPreferences settings, ILocalizationResourceManager resourceManager, IInfoUtils infoUtils)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _settings = settings;
            _resourceManager = resourceManager;
            _infoUtils = infoUtils;

            this.Flyout = new FlyoutMenuPage(navigationService, userDialogs, infoUtils);
            // On iOS the swipe gesture that opens the flyout is turned off.
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                this.IsGestureEnabled = false;
            }
            UpdateHomePage();
            // The lambda reads the current culture's native name each time the string is
            // evaluated, so it follows language changes instead of holding the startup value.
            CurrentCulture = new LocalizedString(() => { return _resourceManager.CurrentCulture.NativeName; });

            blReader = IoCProvider.Resolve<IBluetoothReader>() as BluetoothNfcReader;

            // The handler is registered before SetCurrentNFCReader broadcasts, so the page
            // receives its own event and applies the stored reader at startup.
            WeakReferenceMessenger.Default.Register<OnNfcReaderChangedEvent>(this, (r, m) =>
            {
                RegisterBluetoothReader(m);
            });
            SetCurrentNFCReader();

            CheckIfEnableVisible();
            return;
        }

        public void UpdateHomePage()
        {
            SetDetailPage();
        }

        private void SetDetailPage()
        {
            // Each call resolves a new home view and wraps it in a new navigation page, replacing
            // any pages pushed onto the previous detail stack; IsPresented = false then closes the
            // flyout.
            var detailPage =new NavigationPage(IoCProvider.Resolve<BasicHomeView>())
            {
                BarTextColor = Styles.BlackColor,
                BarBackgroundColor = Colors.White
            };
            this.Detail = detailPage;
            this.IsPresented = false;
        }
        
        private void SetCurrentNFCReader()
        {
            var nfcReaderType = GetCurrentNFCInterfaceType();
            WeakReferenceMessenger.Default.Send(new OnNfcReaderChangedEvent(this, nfcReaderType));
        }

        /// <summary>
        /// Returns the reader type stored under "NFCSelectedInterface", or the platform default
        /// from IInfoUtils when nothing has been stored yet.
        /// </summary>
        public NfcReaderType GetCurrentNFCInterfaceType()
        {
            _ = _settings.Get("NFCSelectedInterface", 0);
            return (NfcReaderType)_settings.Get("NFCSelectedInterface", (int)_infoUtils.GetDefaultNfcReaderType());
        }

        private async void RestoreLastConnectedDevice(NfcReaderType CurrentNfcReaderType)
        {
            // With no stored device the fallback string parses to Guid.Empty, and the greater-than
            // test then fails, so no connection is tried; a stored string that is not a GUID makes
            // Guid.Parse throw.
            Guid deviceGuid = Guid.Parse(_settings.Get("LastConnectedBTDevice", Guid.Empty.ToString()));
            if (CurrentNfcReaderType == NfcReaderType.Bluetooth && deviceGuid > Guid.Empty)
                await blReader.ConnectToKnownDeviceAsync(deviceGuid);
        }

        private void RegisterBluetoothReader(OnNfcReaderChangedEvent ev)
        {

            NfcReaderType readerType = ev.ReaderTypeSelected;
            // Only Bluetooth swaps the proxy implementation and announces the update; for Mobile
            // the proxy is left as it is here, but the name and icon are updated in both cases.
            if (readerType.Equals(NfcReaderType.Bluetooth))
            {
                // Use BT reader
                IoCProvider.Resolve<ComunicationProxy>().SetImplementation(blReader);
                WeakReferenceMessenger.Default.Send(new OnNfcReaderUpdateEvent(this));
            }
            SetCurrentNFCInterface(readerType);


        }

        private void SetCurrentNFCInterface(NfcReaderType nfcReaderType)
        {
            NFCInterfaceName = "NFC Reader";
            // Reader types other than Mobile and Bluetooth leave the icon unchanged.
            switch (nfcReaderType)
            {
                case NfcReaderType.Mobile:
                    NFCInterfaceIcon = "nfcIcon.png";
                    break;
                case NfcReaderType.Bluetooth:
                    NFCInterfaceIcon = "btIcon.png";
                    break;
            }
        }

        /// <summary>
        /// The liability view is pushed only while its flag is false, and CheckOnlineServices runs
        /// after that navigation completes.
        /// </summary>
        private async void CheckLiability()
        {
            if (!_isLiabilityPopupShown)
            {
                await _navigationService.NavigateToPageAsync(typeof(LiabilityView));
            }
            CheckOnlineServices();
        }
        private async void CheckOnlineServices()
        {

            // The online-services view follows only once liability has been accepted. Setting the
            // flag before awaiting stops the direct call in OnAppearing from pushing the view a
            // second time.
            if (_isLiabilityPopupShown && !_isOnlineServicesPopupShown)
            {
                _isOnlineServicesPopupShown = true;
                await _navigationService.NavigateToPageAsync(typeof(OnlineServicesView));
            }
        }

        /// <summary>
        /// Only sets the "logged" preference to true; nothing else happens here.
        /// </summary>
        public void AutoLogin()
        {
            bool isLogged = _settings.Get("logged", false);
            if (!isLogged)
            {
                _settings.Set("logged", true);
            }
        }

        private void CheckIfEnableVisible()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                OnDeviceChangeVisibility = true;
                return;
            }

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                OnDeviceChangeVisibility = false;
                return;
            }
        }

        protected override void OnDisappearing()
        {
            // Unsubscribe BT
            WeakReferenceMessenger.Default.Unregister<OnNfcReaderChangedEvent>(this);
            base.OnDisappearing();
        }

        /// <summary>
        /// Flags are loaded before CheckLiability reads them, and the subscription is restored
        /// before SetCurrentNFCReader broadcasts. CheckLiability and CheckOnlineServices both run
        /// because CheckLiability is not awaited; with liability already accepted, the first call
        /// shows online services and the second sees the flag already set.
        /// </summary>
        protected override async void OnAppearing()
        {
            _isLiabilityPopupShown = _settings.Get("IsLiabilityPopupShown", false);
            _isOnlineServicesPopupShown = _settings.Get("IsOnlineServicesViewModelPopupShownShown", false);
            if (!WeakReferenceMessenger.Default.IsRegistered<OnNfcReaderChangedEvent>(this))
            {
                WeakReferenceMessenger.Default.Register<OnNfcReaderChangedEvent>(this, (r, m) =>
                {
                    RegisterBluetoothReader(m);
                });
            }
            SetCurrentNFCReader();
            AutoLogin();
            CheckLiability();
            CheckOnlineServices();
            base.OnAppearing();
        }
    }
}
