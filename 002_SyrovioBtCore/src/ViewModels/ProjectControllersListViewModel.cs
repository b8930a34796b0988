/*
 * Lists the controllers attached to one project and lets the user attach or detach them, changing
 * the project's in-memory controller list and never writing to a store. Controllers with no
 * project are loaded once into _unpairedControllers and act as a pool. Adding moves entries from
 * the pool into the project and the item list, and removing moves them back. Each add or remove
 * sets HasChanges on the shared Parameter, which the caller can read after this view closes.
 * Loading and every edit read ClassParameter.Project, so it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ProjectControllersListViewModel : ListBaseViewModel<ControllerItemViewModel>
    {
        private readonly IKnownControllersDataStore _deviceDataStore;
        private SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;
        /// <summary>
        /// Pool of controllers that belong to no project. It is filled on the first load and then
        /// kept in step with adds and removes rather than reloaded.
        /// </summary>
        private List<ControllerInfo> _unpairedControllers;
        private ICommand _addControllersCommand;

        public ProjectControllersListViewModel(IUserDialogs userDialogs, IKnownControllersDataStore deviceDataStore)
            : base(userDialogs)
        {
            Title = AppResources.Controllers;

            Sortby = SortBy.Time;

            _deviceDataStore = deviceDataStore;

            Items = new ObservableCollectionEx<ControllerItemViewModel>();
        }

        protected override async Task<List<ControllerItemViewModel>> LoadAllFromDataStoreAsync()
        {
            // The ?? keeps the pool across reloads, so controllers detached earlier in this view
            // stay available even though nothing here writes to the store.
            _unpairedControllers = _unpairedControllers ?? await _deviceDataStore.LoadControllersWithNoProjectAsync();
            var controllers = ClassParameter.Project.Controllers;
            if (controllers != null && controllers.Any())
            {
                // Rows take the Parameter's IsAddRemoveAllowed; a null or empty controller list
                // gives an empty list.
                return controllers.Select(p => new ControllerItemViewModel(p, SelectItemAction, ClickItemAction, IsAddRemoveAllowed)).ToList();
            }
            return new List<ControllerItemViewModel>();
        }

        protected override Func<ControllerItemViewModel, string> ItemSortNameSelector => d => d.Name;
        protected override Func<ControllerItemViewModel, DateTime> ItemSortDateSelector => d => d.ControllerInfo.LastAccess;


        protected override string NoItemsAvailableTxt => AppResources.NoControllersAvailable;
        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoControllersAvailableForThisFilter;


        #region Commands

        public ICommand AddControllersCommand => _addControllersCommand ?? (_addControllersCommand = new Command(AddControllers));

        private void AddControllers()
        {
            try
            {
                // Offers only pool controllers whose Id is not already listed: pool {A, B, C} with
                // B in Items gives {A, C}. The parameter is kept in a field because
                // OnAddedControllers reads SelectedControllers from it after the dialog returns.
                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(true)
                {
                    Controllers = _unpairedControllers != null && Items != null ? _unpairedControllers.Where(i1 => Items.All(i2 => i2.ControllerInfo.Id != i1.Id)).ToList() : new List<ControllerInfo>(),
                    AllowMultipleSelection = true,
                    OnOk = OnAddedControllers
                };
                this.ShowModalViewModel<SelectControllerViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, GetType().Name, nameof(AddControllers));
            }
        }

        private void OnAddedControllers()
        {
            var selectedControllers = _selectDeviceViewModelParameter.SelectedControllers;
            if (selectedControllers == null || !selectedControllers.Any())
            {
                return;
            }
            // SelectedControllers holds ids, matched against the pool. ToList is required because
            // the loop below removes entries from _unpairedControllers, and a lazy query over that
            // list would fail while it changes.
            var newControllers = _unpairedControllers.Where(d => selectedControllers.Contains(d.Id)).ToList();
            var project = ClassParameter.Project;
            if (project.Controllers == null)
            {
                project.Controllers = new List<ControllerInfo>(newControllers);
            }
            else
            {
                project.Controllers.AddRange(newControllers);
            }
            foreach (var newDevice in newControllers)
            {
                AllItems.Add(new ControllerItemViewModel(newDevice, SelectItemAction, ClickItemAction, true));
                _unpairedControllers.Remove(newDevice);
            }
            // Tells the caller the project's controllers changed; ProjectViewModel reads this flag
            // to enable saving.
            ClassParameter.HasChanges = true;
            RefreshList();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property with a cast, so a parameter of any other type throws
        /// InvalidCastException.
        /// </summary>
        public new Parameter ClassParameter => (Parameter)base.ClassParameter;

        #endregion

        #region Classes

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(Project project, bool isModal) : base(isModal)
            {
                Project = project;
                // Viewing controller details is on by default, while adding and removing stay off
                // until the caller sets IsAddRemoveAllowed.
                IsViewingControllerInfoAllowed = true;
            }

            public bool IsAddRemoveAllowed { get; set; }
            public bool IsViewingControllerInfoAllowed { get; set; }
            public bool HasChanges { get; set; }
            public Project Project { get; }
        }

        #endregion

        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            // When viewing is allowed, opens the tapped controller's details read-only; otherwise
            // the tap does nothing.
            if (ClassParameter.IsViewingControllerInfoAllowed)
            {
                var item = (ControllerItemViewModel)selItemViewModel;
                var par = new ControllerInfoViewModel.Parameter(false) { ControllerInfo = item.ControllerInfo, Title = AppResources.ControllerInfo, IsReadOnly = true };
                ShowViewModel<ControllerInfoViewModel>(par);
            }
        }

        #region Properties

        public bool IsAddRemoveAllowed => ClassParameter.IsAddRemoveAllowed;

        #endregion

        /// <summary>
        /// Detaches in memory only. The controller leaves the project and returns to the pool so it
        /// can be added again, HasChanges is set, and an already completed task is returned without
        /// calling any store.
        /// </summary>
        protected override Task RemoveItemFromDataStoreAsync(ControllerItemViewModel item)
        {
            var controllerInfo = item.ControllerInfo;
            ClassParameter.Project.Controllers.Remove(controllerInfo);
            ClassParameter.HasChanges = true;
            _unpairedControllers.Add(controllerInfo);
            return Task.FromResult(true);
        }
    }
}
