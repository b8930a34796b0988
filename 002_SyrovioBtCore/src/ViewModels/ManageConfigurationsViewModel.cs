/*
 * Shows the stored configurations as a list sorted by name. Clicking an item opens it in the
 * configuration editor, and the selected items can be shared or removed from the configuration
 * store. Creating a new configuration is a chain of three screens, each opened from the previous
 * one's OnClose callback: pick a controller type, pick a starting profile for that type, then open
 * the editor in creation mode. The parameter objects kept in fields carry each choice forward, so
 * the later steps read values the earlier modals wrote back into those objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Syrovio.Bt.Core.ViewModels.ConfigurationWizard;
using Syrovio.Bt.Core.ViewModels.Items;
using Xamarin.Forms;
using ListItemViewModel = Syrovio.Bt.Core.ViewModels.Common.ListItemViewModel;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ManageConfigurationsViewModel : ListBaseViewModel<ConfigurationItemViewModel>
    {
        private readonly IShareService _shareService;
        private readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// Kept as a field so SelectStartConfiguration can read the ControllerType the modal stored
        /// here after it closes.
        /// </summary>
        private SelectControllerTypeViewModel.Parameter _selectControllerTypeViewModelParameters;
        private Command _addNewConfigurationCommand;
        /// <summary>
        /// Kept as a field so ShowNewConfiguration can read the SelectedProfile chosen in the
        /// modal.
        /// </summary>
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;

        public ManageConfigurationsViewModel(IUserDialogs userDialogs,  IShareService shareService, IConfigurationDataStore configurationDataStore)
            : base(userDialogs)
        {
            Title = AppResources.MyConfigurations;
            _configurationDataStore = configurationDataStore;
            _shareService = shareService;
            // Name sorting is the default because the date selector below gives every item the
            // same key.
            Sortby = SortBy.Name;

            Items = new ObservableCollectionEx<ConfigurationItemViewModel>();
        }

        protected override void ClickItemAction( ListItemViewModel selItemViewModel)
        {
            var item = (ConfigurationItemViewModel)selItemViewModel;

            // OnClose raises change notifications for all of the clicked item's properties, so
            // edits made in the editor show up in the list row.
            var parameter = new ConfigurationBaseViewModel.Parameter(false)
                {
                    Configuration = item.Configuration,
                    Title = AppResources.Configuration,
                    OnClose = selItemViewModel.RaiseAllPropertiesChanged
                }
            ;

            ShowViewModel<ConfigurationViewModel>(parameter);
        }

        public override void Resumed()
        {
            base.Resumed();
            // The list is loaded again on every resume, so configurations created or changed on
            // other screens appear here.
            Loaded();
        }

        protected override async Task<List<ConfigurationItemViewModel>> LoadAllFromDataStoreAsync()
        {
            var items = await _configurationDataStore.LoadAllAsync();

            // Each stored configuration is wrapped together with this view model's select and
            // click callbacks, so taps on a row are routed back here.
            var result = items.Select(p => new ConfigurationItemViewModel(p, SelectItemAction, ClickItemAction)).ToList();

            return result;
        }

        protected override Func<ConfigurationItemViewModel, string> ItemSortNameSelector => p => p.Name;
        /// <summary>
        /// Every item returns DateTime.MinValue, so sorting by date keeps all configurations equal
        /// and imposes no order.
        /// </summary>
        protected override Func<ConfigurationItemViewModel, DateTime> ItemSortDateSelector => p => DateTime.MinValue;
        protected override string NoItemsAvailableTxt => AppResources.NoConfigurationAvailable;
        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoConfigurationAvailableForThisFilter;

        /// <summary>
        /// The command is created on first access and the same instance is returned after that.
        /// </summary>
        public ICommand AddNewConfigurationCommand =>
            _addNewConfigurationCommand ?? (_addNewConfigurationCommand = new Command(SelectControllerType));

        protected override async Task SendSelectedItemsAsync(List<ConfigurationItemViewModel> selectedItems)
        {
            // The underlying Configuration objects are shared, not their list wrappers.
            var profiles = selectedItems.Select(vm => vm.Configuration).ToList();
            await _shareService.ShareProfilesAsync(profiles);
        }

        private void SelectControllerType()
        {
            _selectControllerTypeViewModelParameters = new SelectControllerTypeViewModel.Parameter(true)
            {
                OnClose = OnCloseSelectControllerTypeView
            };

            // This is the first step of the creation flow; closing the modal moves on to choosing
            // a starting profile.
            ShowModalViewModel<SelectControllerTypeViewModel>(_selectControllerTypeViewModelParameters);
        }

        private void OnCloseSelectControllerTypeView()
        {
            SelectStartConfiguration();
        }

        private void SelectStartConfiguration()
        {
            _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
            {
                IsCurrentConfigurationShown = true,
                Title = AppResources.SelectTheStartingProfile,
                OnClose = ShowNewConfiguration,
                ControllerType = _selectControllerTypeViewModelParameters.ControllerType
            };

            ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
        }

        private void ShowNewConfiguration()
        {
            ShowViewModel<ConfigurationViewModel>(new ConfigurationBaseViewModel.Parameter(true)
            {
                Configuration = _selectConfigurationViewModelParameters.SelectedProfile.Configuration,
                OnClose = () => Loaded(),
                IsCreatingNew = true
            });
        }

        protected override Task RemoveItemFromDataStoreAsync(ConfigurationItemViewModel item)
        {
            // Removes the wrapped Configuration from the store; the item itself is what the base
            // list works with.
            return _configurationDataStore.RemoveAsync(item.Configuration);
        }
    }
}
