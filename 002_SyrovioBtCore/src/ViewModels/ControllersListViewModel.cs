using Acr.UserDialogs;
using Syrovio.Bt.Core.Models.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Contracts;
using System.Windows.Input;
using Syrovio.Bt.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    /// <summary>
    /// ViewModel that manages the known controllers view.
    /// </summary>
    /// <seealso cref="Syrovio.Bt.Core.ViewModels.Common.ListBaseViewModel{Syrovio.Bt.Core.ViewModels.ControllerItemViewModel}" />
    public class ControllersListViewModel : ListBaseViewModel<ControllerItemViewModel>
    {
        #region Fields

        /// <summary>
        /// The share service.
        /// </summary>
        private readonly IShareService _shareService;
        /// <summary>
        /// The controller data store.
        /// </summary>
        private readonly IKnownControllersDataStore _controllerDataStore;
        /// <summary>
        /// The controller status report parameter.
        /// </summary>
        private ControllerStatusReportViewModel.Parameter _controllerStatusReport;

        #endregion

        #region Commands

        ICommand _controllerReportCommand;
        /// <summary>
        /// Gets the controller report command.
        /// </summary>
        /// <value>
        /// The controller report command.
        /// </value>
        public ICommand ControllerReportCommand { get { return _controllerReportCommand ?? (_controllerReportCommand = new Command(OnControllerReportCommand)); } }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllersListViewModel"/> class.
        /// </summary>
        /// <param name="userDialogs">The user dialogs.</param>
        /// <param name="shareService">The share service.</param>
        /// <param name="controllerDataStore">The controller data store.</param>
        public ControllersListViewModel(IUserDialogs userDialogs, IShareService shareService, IKnownControllersDataStore controllerDataStore) : base(userDialogs)
        {
            _controllerDataStore = controllerDataStore;
            _shareService = shareService;
            Title = AppResources.Controllers;
            Sortby = SortBy.Time;
            Items = new ObservableCollectionEx<ControllerItemViewModel>();
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Gets the name of the item sort.
        /// </summary>
        /// <value>
        /// The name of the item sort.
        /// </value>
        protected override Func<ControllerItemViewModel, string> ItemSortNameSelector => d => { return d.Name; };

        /// <summary>
        /// Gets the item sort date selector.
        /// </summary>
        /// <value>
        /// The item sort date selector.
        /// </value>
        protected override Func<ControllerItemViewModel, DateTime> ItemSortDateSelector => d => { return d.ControllerInfo.LastAccess; };

        /// <summary>
        /// Gets the no items available text.
        /// </summary>
        /// <value>
        /// The no items available text.
        /// </value>
        protected override string NoItemsAvailableTxt => AppResources.NoControllersAvailable;

        /// <summary>
        /// Gets the no items available for this filter text.
        /// </summary>
        /// <value>
        /// The no items available for this filter text.
        /// </value>
        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoControllersAvailableForThisFilter;

        /// <summary>
        /// Clicks the item action.
        /// </summary>
        /// <param name="selItemViewModel">The sel item view model.</param>
        protected override async void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            var vm = (ControllerItemViewModel)selItemViewModel;
            ControllerInfoViewModel.Parameter parameter = new ControllerInfoViewModel.Parameter(false)
            {
                ControllerInfo = vm.ControllerInfo,
                Title = AppResources.ControllerInfo,
                IsReadOnly = true
            };
            await ShowViewModel<ControllerInfoViewModel>(parameter);
        }

        /// <summary>
        /// Loads from data store asynchronous.
        /// </summary>
        /// <returns>
        /// List of all available known Controller info data models as Known controller item view model
        /// </returns>
        protected override async Task<List<ControllerItemViewModel>> LoadAllFromDataStoreAsync()
        {
            return (await _controllerDataStore.LoadAllAsync()).Select(p => new ControllerItemViewModel(p, SelectItemAction, ClickItemAction, true)).ToList();
        }

        /// <summary>
        /// Removes the item from data store asynchronous.
        /// </summary>
        /// <param name="item">The item.</param>
        protected override Task RemoveItemFromDataStoreAsync(ControllerItemViewModel item)
        {
            return _controllerDataStore.RemoveAsync(item.ControllerInfo);
        }

        /// <summary>
        /// Adds the context menu actions.
        /// </summary>
        /// <param name="actions">The actions.</param>
        protected override List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            base.AddContextMenuActions(actions);
            actions.Add(new ActionSheetOption(AppResources.ReportControllerStatus, OnControllerReportCommand));
            return actions;
        }




        /// <summary>
        /// Called when [controller report command].
        /// </summary>
        async void OnControllerReportCommand()
        {
            _controllerStatusReport = new ControllerStatusReportViewModel.Parameter(false)
            {
                ControllerStatusReport =
                {
                    ControllerStatusReportSourceType = ControllerStatusReportSourceType.FromControllers,
                    ListOfControllerIds = ListOfSelectedItemViewModels.Select(device => device.ControllerInfo.Id).ToList()
                }
            };
            await ShowViewModel<ControllerStatusReportViewModel>(_controllerStatusReport);
        }

        /// <summary>
        /// Sends the selected items action asynchronous.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        protected override async Task SendSelectedItemsAsync(List<ControllerItemViewModel> selectedItems)
        {
            var models = selectedItems.Select(vm => vm.ControllerInfo).ToList();
            await _shareService.ShareControllersAsync(models);
        }


        #endregion

    }
}
