/*
 * Manages the stored configurations on top of ListBaseViewModel. It loads them from the
 * configuration data store, sorts them by name, shares the selected ones through the share service
 * and deletes them from the store. Creating one runs three screens in a row, each opened from the
 * previous one's OnClose callback: pick a controller type, pick a starting profile for that type,
 * then edit the new configuration. The parameter objects kept in fields carry each choice to the
 * next step, so the steps must run in this order.
 */
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard;
using Syrovio.Xamarin.Core.ViewModels.ItemViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
	public class ManageConfigurationsViewModel : ListBaseViewModel<ConfigurationItemViewModel>
	{
		#region private fields
		private readonly IShareService _shareService;
		private readonly IConfigurationDataStore _configurationDataStore;
		private SelectControllerTypeViewModel.Parameter _selectControllerTypeViewModelParameters;
		private Command _addNewConfigurationCommand;
		private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
		#endregion

		public ManageConfigurationsViewModel(IUserDialogs userDialogs, IShareService shareService, IConfigurationDataStore configurationDataStore) : base(userDialogs)
		{
			Title = AppResources.MyConfigurations;
			_configurationDataStore = configurationDataStore;
			_shareService = shareService;
			// Sorting starts by name, and the empty collection exists before anything is loaded.
			Sortby = SortBy.Name;
			Items = new ObservableCollectionEx<ConfigurationItemViewModel>();
		}

		protected override void ClickItemAction(ListItemViewModel selItemViewModel)
		{
			var itemViewModel = (ConfigurationItemViewModel)selItemViewModel;

			// false opens an existing configuration for editing; on close every property of the
			// tapped item is raised again so the list shows the edits.
			var parameter = new ConfigurationBaseViewModel.Parameter(false)
			{
				Configuration = itemViewModel.Configuration,
				Title = AppResources.Configuration,
				OnClose = selItemViewModel.RaiseAllPropertiesChanged
			};

			ShowViewModel<ConfigurationViewModel>(parameter);
		}

		public override void Resumed()
		{
			base.Resumed();

			// Loaded runs on every resume, not only the first time.
			Loaded();
		}

		protected override async Task<List<ConfigurationItemViewModel>> LoadAllFromDataStoreAsync()
		{
			List<Configuration> configurations = await _configurationDataStore.LoadAllAsync();

			// Each configuration is wrapped with the list's select and click callbacks.
			return configurations.Select(p => new ConfigurationItemViewModel(p, SelectItemAction, ClickItemAction)).ToList();
		}

		protected override Func<ConfigurationItemViewModel, string> ItemSortNameSelector
		{
			get { return p => p.Name; }
		}

		protected override Func<ConfigurationItemViewModel, DateTime> ItemSortDateSelector
		{
			// Every item gets the same date, so sorting by date gives all items equal keys.
			get { return p => DateTime.MinValue; }
		}

		protected override string NoItemsAvailableTxt
		{
			get { return AppResources.NoConfigurationAvailable; }
		}

		protected override string NoItemsAvailableForThisFilterTxt
		{
			get { return AppResources.NoConfigurationAvailableForThisFilter; }
		}

		public ICommand AddNewConfigurationCommand
		{
			get
			{
				// Built once on first read and reused afterwards.
				return _addNewConfigurationCommand ?? (_addNewConfigurationCommand = new Command(SelectControllerType));
			}
		}

		protected override async Task SendSelectedItemsAsync(List<ConfigurationItemViewModel> selectedItems)
		{
			List<Configuration> configurations = selectedItems.Select(vm => vm.Configuration).ToList();

			// All selected configurations are shared in one call.
			await _shareService.ShareProfilesAsync(configurations);
		}


		#region "wizard"
		private void SelectControllerType()
		{
			// Kept in a field because SelectStartConfiguration reads its ControllerType after this
			// modal closes.
			_selectControllerTypeViewModelParameters = new SelectControllerTypeViewModel.Parameter(true)
			{ 
				OnClose = OnCloseSelectControllerTypeView
			};

			ShowModalViewModel<SelectControllerTypeViewModel>(_selectControllerTypeViewModelParameters);
		}

		private void OnCloseSelectControllerTypeView()
		{
			SelectStartConfiguration();
		}

		private void SelectStartConfiguration()
		{
			// Kept in a field because ShowNewConfiguration reads its SelectedProfile after this
			// modal closes.
			_selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
			{
				IsCurrentConfigurationShown = true,
				Title = AppResources.SelectTheStartingProfile,
				OnClose = ShowNewConfiguration, // select configuration -> new configuration
				ControllerType = _selectControllerTypeViewModelParameters.ControllerType
			};

			ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
		}

		private void ShowNewConfiguration()
		{
			// Relies on the previous dialog having set SelectedProfile; closing the editor reloads
			// the list so the new configuration appears.
			ShowViewModel<ConfigurationViewModel>(new ConfigurationBaseViewModel.Parameter(true)
			{
				Configuration = _selectConfigurationViewModelParameters.SelectedProfile.Configuration,
				OnClose = () => Loaded(),
				IsCreatingNew = true
			});
		}
		#endregion

		protected override Task RemoveItemFromDataStoreAsync(ConfigurationItemViewModel item)
		{
			// Only the store entry is removed here; updating the list is left to the base class.
			return _configurationDataStore.RemoveAsync(item.Configuration);
		}
	}
}
