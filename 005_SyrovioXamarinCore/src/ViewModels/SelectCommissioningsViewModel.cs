/*
 * Shows a supplied list of commissionings, sorted by time by default, where the user ticks
 * entries. The ids of ticked entries are kept in the parameter's SelectedCommissionings list,
 * which is changed in place as items are toggled. An optional single-selection mode allows only
 * one id at a time. OkCommand closes the screen and runs the caller's OnOk callback, which can
 * then read the ids. Nothing is loaded from storage or removed from it here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;
using Acr.UserDialogs;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class SelectCommissioningsViewModel : ListBaseViewModel<CommissioningViewModel>
    {
        public SelectCommissioningsViewModel(IUserDialogs userDialogs) : base(userDialogs)
        {
            Title              = AppResources.SelectedCommissionings;
            Items              = new ObservableCollectionEx<CommissioningViewModel>();
            Sortby = SortBy.Time;
        }

        protected override string NoItemsAvailableTxt          => AppResources.NoCommissioningsAvailable;
        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoCommissioningsAvailableForThisFilter;
        /// <summary>
        /// Sorting by name uses each commissioning's controller name; sorting by date uses the view
        /// model's Date.
        /// </summary>
        protected override Func<CommissioningViewModel, string> ItemSortNameSelector => (p) => p.Commissioning.ControllerInfo.Name;
        protected override Func<CommissioningViewModel, DateTime> ItemSortDateSelector => (p) => p.Date;

        /// <summary>
        /// Wraps each commissioning from the parameter in a view model, with SelectItemAction as
        /// its selection handler. Those whose id is already in SelectedCommissionings start out
        /// selected. The work is synchronous, so the result is returned as a completed task.
        /// </summary>
        protected override Task<List<CommissioningViewModel>> LoadAllFromDataStoreAsync()
        {
            List<CommissioningViewModel> result = new List<CommissioningViewModel>();

            foreach (Commissioning commissioning in _parameter.Commissionings)
            {
                CommissioningViewModel commissioningViewModel =
                        new CommissioningViewModel(commissioning, SelectItemAction, null);
                result.Add(commissioningViewModel);

                if (_parameter.SelectedCommissionings.Contains(commissioning.Id))
                    commissioningViewModel.SetSelected(true);
            }

            return Task.FromResult(result);
        }

        Parameter _parameter => (Parameter)ClassParameter;

        /// <summary>
        /// Runs after an item's selection flag changed. Deselecting removes the id. In
        /// single-selection mode, selecting unticks every other selected item and clears the list
        /// first. For example, with target [3] and id 7 selected, item 3 is unticked and the list
        /// becomes [7]. The Contains check keeps ids unique.
        /// </summary>
        public override void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            List<int> target = _parameter.SelectedCommissionings;
            CommissioningViewModel selItemViewModel = (CommissioningViewModel)listItemViewModel;
            int id = selItemViewModel.Commissioning.Id;

            if (!selItemViewModel.IsSelected)
            {
                target.Remove(id);
                return;
            }
            if (!_parameter.AllowMultipleSelection && target.Count > 0)
            {
                foreach (CommissioningViewModel dest in Items.Where(x => x.IsSelected))
                {
                    if (selItemViewModel != dest)
                        dest.SetSelected(false);
                }
                target.Clear();
            }
            if (!target.Contains(id))
                target.Add(id);
        }

        public ICommand OkCommand => new Command(OnOk);

        /// <summary>
        /// Closes the screen and then calls OnOk. The caller reads SelectedCommissionings, which
        /// was already updated while items were toggled.
        /// </summary>
        private void OnOk()
        {
            Cancel();
            _parameter?.OnOk.Invoke();
        }

        /// <summary>
        /// Tapping an item does nothing beyond the selection handling.
        /// </summary>
        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
        }

        /// <summary>
        /// Nothing is deleted; the list only mirrors the parameter.
        /// </summary>
        protected override Task RemoveItemFromDataStoreAsync(CommissioningViewModel item)
        {
            return Task.CompletedTask;
        }

        public new class Parameter : BaseViewModelParameter
        {
            /// <summary>
            /// Defaults are empty lists with multiple selection allowed, so a caller only sets what
            /// it needs.
            /// </summary>
            public Parameter(bool isModal) :base(isModal) 
            {
                Commissionings          = new List<Commissioning>();
                SelectedCommissionings = new List<int>();
                AllowMultipleSelection = true;
            }

            public List<Commissioning>   Commissionings          { get; set; }
            public List<int>              SelectedCommissionings { get; set; }
            public Action                 OnOk                   { get; set; }
            public bool                   AllowMultipleSelection { get; set; }
        }
    }
}
