/*
 * Acts as the app's root shell. It builds the side menu from the app's feature flags and the
 * current controller's connectivity, and rebuilds that menu whenever the connection state or the
 * user profile changes. Start loads the app configuration before the first menu build, because
 * every feature check reads it. Loaded registers this instance in the IoC container and shows the
 * home screen as the root. Each time the view appears, it shows either the agreement modal or an
 * automatic reconnect to the favourite controller. A static flag stops a second reconnect modal
 * from opening while one is already showing; the flag is cleared when that modal closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using MvvmCross;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Syrovio.Bt.Core.ViewModels.HomeTabs;
using Syrovio.Bt.Core.ViewModels.Info;
using Syrovio.Bt.Core.ViewModels.InputDeviceList;
using Syrovio.Bt.Core.ViewModels.EcgList;
using Syrovio.Bt.Core.ViewModels.Mucota;
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using ListItemViewModel = Syrovio.Bt.Core.ViewModels.Common.ListItemViewModel;

namespace Syrovio.Bt.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class MasterDetailViewModel : ConnectionBaseViewModel
    {
        public IList<MenuItemViewModel> MenuItems { get; } = new ObservableCollection<MenuItemViewModel>();
        /// <summary>
        /// This flag is static, so it is shared by every instance. It is set just before the
        /// searching modal is shown and reset in that modal's OnClose.
        /// </summary>
        private static bool _isTryingToConnectToFavoriteController = false;
        private MenuItemViewModel _selectedMenuItem;

        /// <summary>
        /// Holds the parameter object passed to the reconnect modal, whose OnClose clears the
        /// reconnect flag.
        /// </summary>
        private SearchingControllerViewModel.Parameter _reconnectingParameters;

        private readonly ISettings _settings;
        private readonly IUserService _userService;
        private readonly IBleControllerManager _bleControllerManager;
        private readonly ICommissioningService _commissioningService;

        public MasterDetailViewModel(IBleControllerManager bleControllerManager, ICommissioningService commissioningService,
            IUserService userService, ISettings settings)
        {
            _bleControllerManager = bleControllerManager;
            _commissioningService = commissioningService;
            _userService = userService;
            _settings = settings;

            // A user profile change reloads the displayed user name and rebuilds the menu.
            EventAggregator.Subscribe<UserProfileChangedEvent>(OnUserProfileChanged);

            HeaderLogo = "appHeader.png";
        }

        /// <summary>
        /// The configuration load is awaited before UpdateMainMenu, so the IsAppFeatureSupported
        /// checks in CreateAppMainMenu see the loaded feature set.
        /// </summary>
        public override async void Start()
        {
            base.Start();

            await AppConfigurationService.LoadConfigurationsAsync();
            UpdateMainMenu();

            //Start commissioning communication
            if (Syrovio.IsAdminApp)
            {
                // Commissioning communication is started only in the admin app.
                _commissioningService.EnsureStarted();
            }
        }

        public string UserName { get; private set; }
        public bool IsUserVisible => !string.IsNullOrEmpty(UserName);
        /// <summary>
        /// Resolves the service on every read and shows its ToString text.
        /// </summary>
        public string AppVersion => ServiceUtils.GetService<IAppInfo>().ToString();

        public MenuItemViewModel SelectedMenuItem
        {
            get => _selectedMenuItem;
            // Setting an item runs its command at once, then the backing field is cleared and the
            // change is raised. The bound list therefore ends up with no selection, and the same
            // entry can be tapped again.
            set
            {
                _selectedMenuItem = value;
                if (_selectedMenuItem != null)
                {
                    value.ActionCommand.Execute(null);
                    _selectedMenuItem = null;
                }
                RaisePropertyChanged(nameof(SelectedMenuItem));
            }
        }

        /// <summary>
        /// A missing settings key reads as false, so a fresh install counts as not registered.
        /// </summary>
        public bool IsUserRegistered => _settings.GetValueOrDefault("IsUserRegistered", false);
        public bool IsAgreementAccepted => _settings.GetValueOrDefault("AgreementsAccepted", false);
        /// <summary>
        /// The menu stays hidden until the agreement has been accepted.
        /// </summary>
        public bool IsMenuVisible => IsAgreementAccepted;

        private void UpdateMainMenu()
        {
            CreateAppMainMenu();

            // MenuItems already raises collection events, and this also notifies bindings that
            // read the property itself.
            RaisePropertyChanged(nameof(MenuItems));
        }

        protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            // The menu is rebuilt on every state change, because several entries appear only while
            // the controller is online.
            UpdateMainMenu();

            // A reconnect is attempted only when the controller is offline and the message marks
            // the connection as lost. Other transitions to offline only refresh the menu.
            if (controllerConnectionStateMessage.ControllerState == ControllerState.Offline && controllerConnectionStateMessage.HasLostConnection)
            {
                DataContainer.OnConnectionMessage = AppResources.OnConnectionLost;

                TryToConnectToFavoriteController();
            }
        }

        private void OnUserProfileChanged()
        {
            LoadUserInfo();
            UpdateMainMenu();
        }

        private void CreateAppMainMenu()
        {
            // The list is cleared and rebuilt from scratch each time. Controllers come first and
            // Settings and About always come last, with the optional entries between them.
            MenuItems.Clear();

            MenuItems.Add(new MenuItemViewModel
            {
                IconSource = "controls.png",
                Title = AppResources.ListOfControllers,
                Action = () => { ShowAsCleanViewModel<AvailableControllersListViewModel>(); }
            });

            if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainMenuItemMucota))
            {
                MenuItems.Add(new MenuItemViewModel {
                    IconSource = "mucota.png",
                    Title = AppResources.MucotaMenuTitle,
                    Action = async () => { await ShowViewModel<MucotaViewModel>(); }
                });
            }

            // These entries need live controller data, or demo mode, and each one also needs its
            // feature flag.
            if (IsCurrentControllerOnline || IsDemoMode)
            {                
                if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainCurrentConfigurationMenu))
                {
                    MenuItems.Add(new MenuItemViewModel
                    {
                        IconSource = "currentconfiguration.png",
                        Title = AppResources.LocalParameters,
                        Action = async () =>
                        {
                            await ShowViewModel<ActiveControllerConfigurationViewModel>();
                        }
                    });
                }

                // Beyond the feature flag, the entry also needs the controller to support input
                // device lists.
                if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainInputDeviceMenu) && IsInputDeviceListSupported)
                {
                    MenuItems.Add(new MenuItemViewModel
                    {
                        IconSource = "inpdevs.png",
                        Title = AppResources.InputDeviceManager_MnuMain,
                        Action = async () => { await ShowViewModel<InputDeviceListViewModel>(); }
                    });
                }

                if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainGroupingMenu) && IsGroupingSupported)
                {
                    MenuItems.Add(new MenuItemViewModel
                    {
                        IconSource = "grouping.png",
                        Title = AppResources.Grouping_MnuMain,
                        Action = async () => { await ShowViewModel<EcgListViewModel>(); }
                    });
                }

                if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainDiagnosticMenu) && IsAppShowedDiagnostic)
                {
                    // This is the only entry built here without an icon.
                    MenuItems.Add(new MenuItemViewModel
                    {
                        Title = AppResources.DiagnosticMainMenu,
                        Action = async () => { await ShowViewModel<Diagnostic.DiagnosticViewModel>(); }
                    });
                }
            }

            if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainTroubleShootingMenu))
            {
                MenuItems.Add(new MenuItemViewModel
                {
                    IconSource = "troubleshooting.png",
                    Title = AppResources.Troubleshooting,
                    Action = ShowTroubleShootingPage
                });
            }

            if (AppConfigurationService.IsAppFeatureSupported(AppFeaturesType.MainMyConfigurationsMenu))
            {
                MenuItems.Add(new MenuItemViewModel
                {
                    IconSource = "configurations.png",
                    Title = AppResources.MyConfigurations,
                    Action = async () => { await ShowViewModel<ManageConfigurationsViewModel>(); }
                });
            }

            MenuItems.Add(new MenuItemViewModel
            {
                IconSource = "settings.png",
                Title = AppResources.Settings,
                Action = async () => { await ShowViewModel<SettingsViewModel>(); }
            });

            MenuItems.Add(new MenuItemViewModel
            {
                IconSource = "about.png",
                Title = AppResources.About,
                Action = async () => { await ShowViewModel<AboutViewModel>(); }
            });
        }

        public override void Loaded()
        {
            base.Loaded();

            // Register MasterDetailViewModel as singleton 
            // and use it in other view models
            Mvx.IoCProvider.RegisterSingleton(this);
            // The home screen becomes the root page, with the menu around it.
            ShowAsRootViewModel<HomeViewModel>();
        }

        private void ShowTroubleShootingPage()
        {
            ShowViewModel<TroubleshootingViewModel>(new TroubleshootingViewModel.Parameter(true));
        }

        private void ShowAgreementPage()
        {
            ShowModalViewModel<AgreementViewModel>(new AgreementViewModel.Parameter(true));
        }

        private void ShowUserSettings()
        {
            ShowModalViewModel<UserDetailsViewModel>(new UserDetailsViewModel.Parameter(true));
        }


        public bool IsUserSettingsShown { get; set; }

        public bool IsAgreementPageShown { get; set; }

        public string HeaderLogo { get; set; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Until the agreement is accepted, no reconnect is attempted on appearing. Only the
            // agreement modal is shown.
            if (!IsAgreementAccepted)
            {
                ShowAgreementPage();
            }
            else
            {
                TryToConnectToFavoriteController();
            }

            LoadUserInfo();
        }

        private void TryToConnectToFavoriteController()
        {

            // The guards run in order. If the controller is already connected, a reconnect is
            // already running, a searching screen is open, the manager has stopped reconnecting,
            // or there is no favourite controller, nothing happens. For example, if the favourite
            // id is null, the method returns after the first four checks without opening anything.
            if (ActiveController != null && ActiveController.State!=ControllerState.Offline)
            {
                return;
            }

            if (_isTryingToConnectToFavoriteController)
            {
                return;
            }

            if (SearchingControllerViewModel.InstancesCount > 0)
            {
                // This covers searching screens opened from anywhere, not only the one this method
                // opens.
                return;
            }

            if (_bleControllerManager.ReconnectingStopped)
            {
                return;
            }

            var controllerId = _bleControllerManager.GetFavoriteControllerId();

            if (!controllerId.HasValue)
            {
                return;
            }

            // The flag is set before the modal is shown, so a connection-state message that
            // arrives meanwhile cannot open a second one.
            _isTryingToConnectToFavoriteController = true;

            _reconnectingParameters = new SearchingControllerViewModel.Parameter(true)
            {
                OnClose = OnCloseSearchingControllerViewModel
            };

            ShowModalViewModel<SearchingControllerViewModel>(_reconnectingParameters);
        }

        private void OnCloseSearchingControllerViewModel()
        {
            _isTryingToConnectToFavoriteController = false;
        }

        private void LoadUserInfo()
        {
            var user = _userService.GetUser();

            // An empty or null name hides the user area, because IsUserVisible is false in that
            // case.
            UserName = user.Name;

            RaisePropertyChanged(nameof(UserName));
            // IsUserVisible is computed from UserName, so it needs its own change notification.
            RaisePropertyChanged(nameof(IsUserVisible));
        }
    }
}
