/*
 * List screen for the controllers held in the known-controllers store. It supplies the hooks that
 * the generic list base uses for loading, sorting, removing, sharing and the context menu. Each
 * item wraps a stored ControllerInfo. Clicking an item opens its info screen read-only, sending
 * shares the selected controllers, and the report action opens the status report screen for the
 * ids of the selected controllers.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Splat;

namespace Syrovio.Xamarin.Core.ViewModels
{
  public class ControllersListViewModel : ListBaseViewModel<ControllerItemViewModel>
  {
    private readonly IShareService _shareService;
    private readonly IKnownControllersDataStore _controllerDataStore;
    private ControllerStatusReportViewModel.Parameter _controllerStatusReport;

    private ICommand _controllerReportCommand;

    /// <summary>
    /// Created on first access and then cached, so bindings get the same instance each time.
    /// </summary>
    public ICommand ControllerReportCommand
      => _controllerReportCommand ?? (_controllerReportCommand = new Command(OnControllerReportCommand));

    public ControllersListViewModel(
      IUserDialogs userDialogs,
      IShareService shareService,
      IKnownControllersDataStore controllerDataStore)
      : base(userDialogs)
    {
      _controllerDataStore = controllerDataStore;
      _shareService = shareService;
      Title = AppResources.Controllers;
      // Default ordering is by time, which ItemSortDateSelector takes from each controller's
      // LastAccess.
      Sortby = SortBy.Time;
      Items = new ObservableCollectionEx<ControllerItemViewModel>();
    }

    protected override Func<ControllerItemViewModel, string> ItemSortNameSelector
      => d => d.Name;

    protected override Func<ControllerItemViewModel, DateTime> ItemSortDateSelector
      => d => d.ControllerInfo.LastAccess;

    protected override string NoItemsAvailableTxt => AppResources.NoControllersAvailable;

    protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoControllersAvailableForThisFilter;

    protected override void ClickItemAction(ListItemViewModel selItemViewModel)
    {
      var controllerItemViewModel = (ControllerItemViewModel)selItemViewModel;
      // Opens a read-only, non-modal info screen for the clicked controller.
      var parameter = new ControllerInfoViewModel.Parameter(false)
      {
        ControllerInfo = controllerItemViewModel.ControllerInfo,
        Title = AppResources.ControllerInfo,
        IsReadOnly = true
      };
      this.ShowViewModel<ControllerInfoViewModel>(parameter);
    }

    protected override async Task<List<ControllerItemViewModel>> LoadAllFromDataStoreAsync()
    {
      IEnumerable<ControllerInfo> controllers = await _controllerDataStore.LoadAllAsync();
      // Each stored controller becomes an item wired to the list's select and click handlers.
      return controllers.Select(p
        => new ControllerItemViewModel(p, SelectItemAction, ClickItemAction, true)).ToList();
    }

    protected override Task RemoveItemFromDataStoreAsync(ControllerItemViewModel item)
      => _controllerDataStore.RemoveAsync(item.ControllerInfo);

    protected override List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
    {
      base.AddContextMenuActions(actions);
      // Adds the report entry after the base entries; it runs the same handler as
      // ControllerReportCommand.
      actions.Add(new ActionSheetOption(AppResources.ReportControllerStatus, OnControllerReportCommand));
      return actions;
    }

    private void OnControllerReportCommand()
    {
      // The nested initializer fills the ControllerStatusReport instance that the parameter
      // already holds instead of replacing it. It marks the source as FromControllers and lists
      // the Ids of the currently selected items; with nothing selected, the list is empty.
      _controllerStatusReport = new ControllerStatusReportViewModel.Parameter(false)
      {
        ControllerStatusReport =
        {
          ControllerStatusReportSourceType = ControllerStatusReportSourceType.FromControllers,
          ListOfControllerIds = ListOfSelectedItemViewModels.Select(device => device.ControllerInfo.Id).ToList()
        }
      };

      this.ShowViewModel<ControllerStatusReportViewModel>(_controllerStatusReport);
    }

    protected override async Task SendSelectedItemsAsync(List<ControllerItemViewModel> selectedItems)
    {
      // Only the underlying ControllerInfo objects are shared, not the item view models.
      List<ControllerInfo> list = selectedItems.Select(vm => vm.ControllerInfo).ToList();
      await _shareService.ShareControllersAsync(list);
    }
  }
}
