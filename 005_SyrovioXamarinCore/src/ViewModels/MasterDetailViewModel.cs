using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels;
using Syrovio.Xamarin.Core.ViewModels.Info;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
	[Permission(AppType.Control)]
	public class MasterDetailViewModel : ConnectionBaseViewModel
	{
		#region private fields
		private static bool _isTryingToConnectToFavoriteController;
 		private readonly ISettings _settings;
		private readonly IUserService _userService;
		private readonly IBleControllerManager _bleControllerManager;
		private readonly ICommissioningService _commissioningService;
		private MenuItemViewModel _selectedMenuItem;
		private SearchingControllerViewModel.Parameter _reconnectingParameters;
		private readonly IBluetoothService _bluetoothService;
		#endregion

		public IList<MenuItemViewModel> MenuItems { get; } = new System.Collections.ObjectModel.ObservableCollection<MenuItemViewModel>();

		public MasterDetailViewModel(IBleControllerManager bleControllerManager, ICommissioningService commissioningService,  IUserService userService, IBluetoothService bluetoothService, ISettings settings)
		{
			_bleControllerManager = bleControllerManager;
			_commissioningService = commissioningService;
			_userService = userService;
			_bluetoothService = bluetoothService;
			_settings = settings;
			EventAggregator.Subscribe<UserProfileChangedEvent>(LoadUserInfo);
			var imageName = Syrovio.IsAdminApp ? "syrovioHeader_config.png" : "syrovioHeader_control.png";
			HeaderImage = ImageSource.FromFile(imageName);
		}

		public override void Start()
		{
			base.Start();

			UpdateMainMenu();

			if (Syrovio.IsAdminApp)
			{
				_commissioningService.EnsureStarted();
			}
		}

		#region Properties
		public string UserName
		{
			get; 
			private set;
		}

		public bool IsUserVisible
		{
			get
			{
				return !string.IsNullOrEmpty(UserName);
			}
		}

		public string Version
		{
			get
			{
#if DEBUG
				var apptype = "-DEBUG";
#else
				var apptype = string.Empty;
#endif
				var appInfo = this.GetService<IAppInfo>();
				return string.Format("{0} v{1}{2}", appInfo.ApplicationName, appInfo.Version, apptype);
			}
		}

		public MenuItemViewModel SelectedMenuItem 
		{ 
			get 
			{ 
				return _selectedMenuItem; 
			}
			set
			{ 
				_selectedMenuItem = value; 
				if (_selectedMenuItem != null)
				{
					// manual selection
					value.ActionCommand.Execute(null);
					// automatic selection (reset - slidemenu binding will adjust it for actual page)
					_selectedMenuItem = null;
				}
				RaisePropertyChanged("SelectedMenuItem");
			}
		}

		public bool IsUserRegistered
		{
			get { return _settings.GetValueOrDefault("IsUserRegistered", false); }
		}

		public bool IsAgreementAccepted
		{
			get { return _settings.GetValueOrDefault("AgreementsAccepted", false); }
		}

		public bool IsMenuVisible
		{
			get { return Syrovio.IsAdminApp ? IsAgreementAccepted && IsUserRegistered : IsAgreementAccepted; }
		}
		#endregion

		
		#region MethodsMenu

		private void UpdateMainMenu()
		{
			if (Syrovio.IsAdminApp)
			{
				CreateConfigAppMainMenu();
			}
			else
			{
				CreateControlAppMainMenu();
			}

			RaisePropertyChanged("MenuItems");
		}

		protected override void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
		{
			base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
			UpdateMainMenu();
			if (controllerConnectionStateMessage.ControllerState == ControllerState.Offline && controllerConnectionStateMessage.HasLostConnection)
			{
				DataContainer.OnConnectionMessage = AppResources.OnConnectionLost;
				TryToConnectToFavoriteController();
			}
		}

		private void CreateControlAppMainMenu()
		{
			MenuItems.Clear();

			MenuItems.Add(new MenuItemViewModel { IconSource = "controls.png",
				Title = AppResources.ListOfControllers,
				Action = () => ShowViewModel<AvailableControllerListViewModel>() });
			MenuItems.Add(new MenuItemViewModel { IconSource = "settings.png",
				Title = AppResources.Settings,
				Action = () => ShowViewModel<SettingsViewModel>()});
			MenuItems.Add(new MenuItemViewModel { IconSource = "about.png",
				Title=AppResources.About,
				Action = () => ShowViewModel<AboutViewModel>()});
		}

		private void CreateConfigAppMainMenu()
		{
			MenuItems.Clear();				

			MenuItems.Add(new MenuItemViewModel { IconSource = "controls.png",
				Title = AppResources.ListOfControllers,
				Action = () => ShowViewModel<AvailableControllerListViewModel>() });
			if (!IsCurrentControllerOffline)
			{
				MenuItems.Add(new MenuItemViewModel { IconSource = "currentconfiguration.png",
					Title = AppResources.LocalParameters,
					Action = () => ShowViewModel<CurrentConfigurationViewModel>()});
			}
			MenuItems.Add(new MenuItemViewModel { IconSource = "troubleshooting.png",
				Title = AppResources.Troubleshooting,		
				Action = ShowTroubleShootingPage });
			MenuItems.Add(new MenuItemViewModel { IconSource = "storage.png",
				Title = AppResources.Storage,
				Action = () => ShowViewModel<StorageViewModel>()});
			MenuItems.Add(new MenuItemViewModel { IconSource = "settings.png",
				Title = AppResources.Settings,
				Action = () => ShowViewModel<SettingsViewModel>()});
			MenuItems.Add(new MenuItemViewModel { IconSource = "about.png",
				Title = AppResources.About,
				Action = () => ShowViewModel<AboutViewModel>()});
		}

		private async Task ShowNetworkPageAsync()
		{
			try
			{
				IsBusy = true;
				await ActiveController.Network.LoadNetworkInfoAsync(false);
				ShowViewModel<NetworkViewModel>(new NetworkViewModel.Parameter(false) { Network = ActiveController.Network });
			}
			catch (Exception ex)
			{
				Track.TrackWarning(ex, nameof(NetworkViewModel), "ShowNetworkPageAsync");
			}
			finally
			{
				IsBusy = false;
			}
		}

		private void ShowTroubleShootingPage()
		{
			TroubleshootingOptionViewModel troublVM = new TroubleshootingOptionViewModel
			{
			};

			troublVM.TroubleshootingOptionList = new List<ViewModels.TroubleshootingOptionViewModel> {
				new TroubleshootingOptionViewModel {
					Title = AppResources.TroubleshootingLedOnAutomatically,
					Description = AppResources.TroubleshootingLedOnAutomaticallyDescription,
					TroubleshootingOptionList = new System.Collections.Generic.List<ViewModels.TroubleshootingOptionViewModel>()
				},
				new TroubleshootingOptionViewModel {
					Title = AppResources.TroubleshootingLightSwitchesTooEarly,
					Description = AppResources.TroubleshootingLightSwitchesTooEarlyDescription,
					TroubleshootingOptionList = new System.Collections.Generic.List<ViewModels.TroubleshootingOptionViewModel>()
				}
			};

			ShowViewModel<TroubleshootingViewModel>(new TroubleshootingViewModel.Parameter(true));
		}
		#endregion

		public override void Loaded()
		{
			base.Loaded();

			Mvx.RegisterSingleton<MasterDetailViewModel>(this);
			this.ShowAsRootViewModel<HomeViewModel>();
		}

		#region agreement

		private void ShowAgreementPage()
		{
			ShowModalViewModel<AgreementViewModel>(new AgreementViewModel.Parameter(true));
		}
		#endregion

		#region User Settings
		private void ShowUserSettings()
		{
			ShowModalViewModel<UserDetailsViewModel>(new UserDetailsViewModel.Parameter(true));
		}

		public bool IsUserSettingsShown { get; set; }
		public bool IsAgreementPageShown { get; set; }
		#endregion

		public ImageSource HeaderImage { get; }

		public override void Resumed()
		{
			base.Resumed();

			if (!IsAgreementAccepted)
			{
				ShowAgreementPage();
			}
			else if (Syrovio.IsAdminApp && !IsUserRegistered)
			{
				ShowUserSettings();
			}
			else
			{
				TryToConnectToFavoriteController();
			}

			LoadUserInfo();

			RaisePropertyChanged(nameof(IsMenuVisible));
		}


		private void TryToConnectToFavoriteController()
		{
			if (ActiveController != null && ActiveController.State != ControllerState.Offline)
			{
				return;
			}
			if(_isTryingToConnectToFavoriteController)
			{
				return;
			}
			if (_bleControllerManager.ReconnectingStopped)
			{
				return;
			}
			var favo = _bleControllerManager.GetFavoriteControllerId();
			if(favo.HasValue)
			{
				_isTryingToConnectToFavoriteController = true;
				_reconnectingParameters = new SearchingControllerViewModel.Parameter(true)
				{
					OnClose = OnCloseSearchingControllerViewModel
				};
				ShowModalViewModel<SearchingControllerViewModel>(_reconnectingParameters);
			}
		}

		private void OnCloseSearchingControllerViewModel()
		{
			_isTryingToConnectToFavoriteController = false;
		}


		private void LoadUserInfo()
		{
			User user = _userService.GetUser();
			UserName = user.Name;
			RaisePropertyChanged(nameof(UserName));
			RaisePropertyChanged(nameof(IsUserVisible));
		}
	}

	public class MenuItemViewModel
	{
		public string Title { get; set; }
		public string IconSource { get; set; }
		public Action Action { get; set; }

		public ICommand ActionCommand
		{
			get
			{
				return new Command(Action);
			}
		}
	}
}
