/*
 * Lets the user pick commissionings from a list supplied by the caller instead of one loaded from
 * storage. The caller's Parameter carries the candidates, the ids already chosen and an OnOk
 * callback. One item is built per commissioning and the preselected ones are marked.
 * Parameter.SelectedCommissionings is kept in step as items are toggled, so the caller reads the
 * result from the same list it passed in. The OK command calls Cancel and then runs OnOk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class SelectCommissioningsViewModel : ListBaseViewModel<CommissioningViewModel>
    {
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                Commissionings = new List<Models.App.Commissioning>();
                SelectedCommissionings = new List<int>();
                // AllowMultipleSelection has no setter, so the value set here is the only one it
                // takes.
                AllowMultipleSelection = true;
            }

            public List<Models.App.Commissioning> Commissionings { get; set; }
            public List<int> SelectedCommissionings { get; set; }
            public Action OnOk { get; set; }
            public bool AllowMultipleSelection { get; }
        }

        public SelectCommissioningsViewModel(IUserDialogs userDialogs) : base(userDialogs)
        {
            Title = AppResources.SelectedCommissionings;
            Items = new ObservableCollectionEx<CommissioningViewModel>();
            Sortby = SortBy.Time;
        }

        protected override string NoItemsAvailableTxt => AppResources.NoCommissioningsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoCommissioningsAvailableForThisFilter;

        protected override Func<CommissioningViewModel, string> ItemSortNameSelector
        {
            get { return (x) => x.Commissioning.ControllerInfo.Name; }
        }

        protected override Func<CommissioningViewModel, DateTime> ItemSortDateSelector
        {
            get { return (x) => x.Date; }
        }

        /// <summary>
        /// Casts ClassParameter on every access, so a ClassParameter of any other type throws
        /// InvalidCastException.
        /// </summary>
        private Parameter _parameter => (Parameter)ClassParameter;

        /// <summary>
        /// Items come from the parameter's list. An item is marked selected when its Id is in
        /// SelectedCommissionings; for example, ids [3, 8] mark those two commissionings.
        /// </summary>
        protected override Task<List<CommissioningViewModel>> LoadAllFromDataStoreAsync()
        {
            List<CommissioningViewModel> items = new List<CommissioningViewModel>();
            foreach (Models.App.Commissioning commissioning in _parameter.Commissionings)
            {
                CommissioningViewModel item = new CommissioningViewModel(commissioning, SelectItemAction, null);
                items.Add(item);
                if (_parameter.SelectedCommissionings.Contains(commissioning.Id))
                {
                    item.SetSelected(true);
                }
            }

            return Task.FromResult(items);
        }

        /// <inheritdoc />
        public override void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            // Works directly on the caller's list and reads the item's current IsSelected state. A
            // deselected item only loses its id. In single-selection mode, a newly selected item
            // first unselects every other selected item and clears the list, so [5] followed by
            // selecting 7 gives [7]. The Contains check keeps an id from being added twice.
            List<int> selectedItems = _parameter.SelectedCommissionings;

            CommissioningViewModel commissionVm = (CommissioningViewModel)listItemViewModel;
            int commissioningId = commissionVm.Commissioning.Id;
            if (!commissionVm.IsSelected)
            {
                selectedItems.Remove(commissioningId);
                return;
            }

            if (!_parameter.AllowMultipleSelection)
            {
                if (selectedItems.Count > 0)
                {
                    foreach (CommissioningViewModel selectedVm in Items.Where(x => x.IsSelected))
                    {
                        if (commissionVm == selectedVm) continue;
                        selectedVm.SetSelected(false);
                    }
                    selectedItems.Clear();
                }
            }

            if (!selectedItems.Contains(commissioningId))
            {
                selectedItems.Add(commissioningId);
            }
        }

        public ICommand OkCommand => new Command(OnOk);

        private void OnOk()
        {
            Cancel();
            _parameter?.OnOk?.Invoke();
        }

        /// <summary>
        /// Clicks reach SelectItemAction through each item's constructor, so this click path and
        /// removal both throw.
        /// </summary>
        protected override void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            throw new NotSupportedException();
        }

        protected override Task RemoveItemFromDataStoreAsync(CommissioningViewModel item)
        {
            throw new NotSupportedException();
        }
    }
}
