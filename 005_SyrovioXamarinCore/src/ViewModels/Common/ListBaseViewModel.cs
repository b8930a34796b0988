/*
 * Provides an abstract searchable, sortable list view model on top of the connection-aware base.
 * Subclasses supply loading, removal, sort keys and the empty-list texts. Loaded fills AllItems,
 * and RefreshList derives the visible Items by filtering AllItems on SearchText, sorting by the
 * current mode and raising the dependent properties. Selection is tracked in a separate list kept
 * in step with each item's IsSelected flag, and that list drives toolbar visibility, inversion,
 * deletion and sharing. ObservableCollectionEx turns an item's own property changes into Replace
 * notifications so bound rows redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Common
{
    /// <summary>
    /// Re-raises any property change of a contained item as a Replace collection change at that
    /// item's index, so a list bound to the collection refreshes that row.
    /// </summary>
    [Serializable]
    public class ObservableCollectionEx<T> : System.Collections.ObjectModel.ObservableCollection<T>
        where T : System.ComponentModel.INotifyPropertyChanged
    {
        // add back those missed constructors

        public ObservableCollectionEx() { }

        public ObservableCollectionEx(IEnumerable<T> collection)
            : base(collection)
        {
            foreach (T item in Items)
            {
                item.PropertyChanged += OnItemPropertyChanged;
            }
        }

        /// <summary>
        /// Only Add and Remove adjust item subscriptions; Replace, Move and Reset pass straight
        /// through to the base.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Add listener to each new item on the list so we can raise
            // a change notificaton if it changes.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (T item in e.NewItems)
                {
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (T item in e.OldItems)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }

            base.OnCollectionChanged(e);
        }

        private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Raise a collection changed event for a modified item.
            var changedItem = (T)sender;
            // IndexOf returns the first matching position, and the same object is passed as both
            // new and old item, so the row is signalled as replaced in place.
            var itemIndex = IndexOf(changedItem);
            var eventArgs = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Replace, changedItem, changedItem, itemIndex);
            // This goes through the override above, but because the action is Replace no
            // subscriptions change before the base raises the event.
            OnCollectionChanged(eventArgs);
        }
    }

    public abstract class ListBaseViewModel<T> : ConnectionBaseViewModel where T : ListItemViewModel
    {
        protected readonly IUserDialogs _userDialogs;
        private Command<T> _deleteItemCommand;
        private ICommand _deleteSelectedItemsCommand;
        private ICommand _invertSelectionCommand;
        private ObservableCollection<T> _items;
        /// <summary>
        /// Holds selected items in the order they were selected; SelectItemAction and
        /// InvertSelection keep it parallel to each item's IsSelected, and bulk delete or send
        /// clears it.
        /// </summary>
        private readonly List<T> _listOfSelectedItemViewModels;

        private string _searchText;
        private ICommand _sendSelectedItemsCommand;
        private ICommand _showSelectedItemOptionsCommand;

        protected ListBaseViewModel(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            _listOfSelectedItemViewModels = new List<T>();
            AllItems = new List<T>();
        }

        public List<T> ListOfSelectedItemViewModels => _listOfSelectedItemViewModels;

        /// <summary>
        /// Defaults to Name, the first enum value; assigning it does not re-sort until Sort or
        /// RefreshList runs.
        /// </summary>
        public SortBy Sortby { get; set; }
        public ObservableCollection<T> Items
        {
            get => _items;
            set
            {
                // Replaces the list without refiltering; RefreshList writes the backing field
                // directly and raises the change itself.
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// The bar appears once more than 6 items are visible and stays while search text is
        /// non-empty, so a filter that hides most items can still be cleared.
        /// </summary>
        public bool ShowSearchBar => !string.IsNullOrEmpty(SearchText) || (Items != null && Items.Count > 6);

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                // Every change refilters from AllItems, so the visible list always reflects the
                // full data rather than the previous filter.
                RefreshList();
            }
        }

        /// <summary>
        /// Separates an empty data store from a filter that matches nothing; for example, 5 loaded
        /// items with a search matching none gives the filter text, and any visible items give an
        /// empty string.
        /// </summary>
        public string NoItemsAvailableText
        {
            get
            {
                if (AllItems.Count == 0)
                {
                    return NoItemsAvailableTxt;
                }

                if (Items.Count == 0)
                {
                    return NoItemsAvailableForThisFilterTxt;
                }

                return string.Empty;
            }
        }

        public bool NoItemsAvailable => Items != null && Items.Count == 0;

        public string SortIcon => Sortby == SortBy.Name ? "orderedbyname.png" : "orderedbytime.png";

        /// <summary>
        /// A new Command is built on every read, unlike the cached commands below.
        /// </summary>
        public ICommand ItemsSortingCommand => new Command(OnChangeSort);

        protected abstract Func<T, string> ItemSortNameSelector { get; }
        protected abstract Func<T, DateTime> ItemSortDateSelector { get; }
        protected abstract string NoItemsAvailableTxt { get; }
        protected abstract string NoItemsAvailableForThisFilterTxt { get; }

        protected abstract void ClickItemAction(ListItemViewModel selItemViewModel);

        public ICommand ShowSelectedItemOptionsCommand => _showSelectedItemOptionsCommand ?? (_showSelectedItemOptionsCommand = new Command(ShowSelectedItemOptions));
        public ICommand InvertSelectionCommand => _invertSelectionCommand ?? (_invertSelectionCommand = new Command(InvertSelection));

        public ICommand DeleteItemCommand
        {
            get
            {
                // Created once. It removes the item from the store and both lists, then from the
                // selection, and re-evaluates the search bar because the visible count may fall to
                // 6 or below.
                _deleteItemCommand = _deleteItemCommand ?? new Command<T>(async item =>
                 {
                     await DeleteItemAsync(item);
                     _listOfSelectedItemViewModels.Remove(item);
                     UpdateToolBarItems();
                     RaisePropertyChanged(() => ShowSearchBar);
                 });
                return _deleteItemCommand;
            }
        }

        public ICommand DeleteSelectedItemsCommand => _deleteSelectedItemsCommand ?? (_deleteSelectedItemsCommand = new Command(DeleteSelectedItems));

        public ICommand SendSelectedItemsCommand => _sendSelectedItemsCommand ?? (_sendSelectedItemsCommand = new Command(async () => { await SendSelectedItems(); }));

        public List<T> AllItems { get; set; }

        /// <summary>
        /// All toolbar flags below derive from the selection count, and UpdateToolBarItems raises
        /// them together.
        /// </summary>
        public bool HasSelection => _listOfSelectedItemViewModels.Count > 0;
        public bool HasSingleSelection => _listOfSelectedItemViewModels.Count == 1;

        public bool ShowIOSSecondaryToolBarItem => HasSelection;
        public bool ShowDeleteToolBarItem => HasSelection;
        public bool ShowInvertSelectionToolBarItem => HasSelection;

        public bool ShowSendCommissioningsReportToolBarItem => HasSelection;
        public bool ShowSendPasswordReportToolBarItem => HasSelection;

        public bool ShowSendSelectedItemsCommandToolBarItem => HasSelection;

        public enum SortBy
        {
            Name,
            Time,
        }

        /// <summary>
        /// Expects the view to have toggled IsSelected already and mirrors that flag into the
        /// selection list; the cast throws InvalidCastException for an item of another
        /// ListItemViewModel type.
        /// </summary>
        public virtual void SelectItemAction(ListItemViewModel selItemViewModel)
        {
            var vm = selItemViewModel;

            if (vm.IsSelected)
                _listOfSelectedItemViewModels.Add((T)vm);
            else
                _listOfSelectedItemViewModels.Remove((T)vm);

            UpdateToolBarItems();
        }

        private void OnChangeSort()
        {
            // Toggles between the two modes, for example Name to Time, re-sorts the current Items
            // in place and then swaps the icon.
            Sortby = Sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
            Sort();
            RaisePropertyChanged(() => SortIcon);
        }

        /// <summary>
        /// LoadItemsAsync catches its own errors, so this async void override does not surface
        /// exceptions from loading.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            await LoadItemsAsync();
        }

        private async Task LoadItemsAsync()
        {
            try
            {
                // The loading indicator spans the whole fetch, and the finally block hides it
                // whether loading succeeded or failed.
                _userDialogs.ShowLoading();
                var allItemsResult = await LoadAllFromDataStoreAsync();
                // AllItems is only replaced after a successful load; on failure the previous
                // AllItems and Items remain.
                AllItems = allItemsResult;
                RefreshList();
            }
            catch (Exception e)
            {
                Track.TrackError(e, GetType().Name, nameof(LoadItemsAsync));
                await _userDialogs.ShowErrorDialogAsync(AppResources.LoadError);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Updates the Items list according to the settings in the filter object
        /// </summary>
        protected virtual void RefreshList()
        {
            // Matches substrings case-insensitively by lowercasing both sides, so "Hall" matches
            // "Main hallway"; a null or empty search shows everything.
            var queryResults = !string.IsNullOrEmpty(SearchText)
                ? AllItems.Where(x => x.Name.ToLower().Contains(SearchText.ToLower()))
                : AllItems;

            // Writing the backing field avoids raising Items twice, and Sort has to run afterwards
            // because it sorts Items in place.
            _items = new ObservableCollectionEx<T>(queryResults);

            Sort();
            RaisePropertyChanged(() => Items);
            RaisePropertyChanged(() => ShowSearchBar);
            RaisePropertyChanged(() => NoItemsAvailableText);
            RaisePropertyChanged(() => NoItemsAvailable);
        }

        protected virtual void Sort()
        {
            switch (Sortby)
            {
                case SortBy.Name:
                    // Name mode passes the date selector as a second key, while Time mode sorts by
                    // date alone.
                    Utils.Utils.SortWith2Keys(Items, ItemSortNameSelector, ItemSortDateSelector);
                    break;

                case SortBy.Time:
                    Utils.Utils.Sort(Items, ItemSortDateSelector);
                    break;

                default:
                    // Unreachable for the two defined values; only an enum value cast from some
                    // other number lands here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void UpdateToolBarItems()
        {
            RaisePropertyChanged(() => HasSelection);
            RaisePropertyChanged(() => HasSingleSelection);

            RaisePropertyChanged(() => ShowDeleteToolBarItem);
            RaisePropertyChanged(() => ShowInvertSelectionToolBarItem);

            RaisePropertyChanged(() => ShowSendCommissioningsReportToolBarItem);
            RaisePropertyChanged(() => ShowSendPasswordReportToolBarItem);

            RaisePropertyChanged(() => ShowSendSelectedItemsCommandToolBarItem);
            RaisePropertyChanged(() => ShowIOSSecondaryToolBarItem);
        }

        /// <summary>
        /// Subclasses override this to add item-specific options and call base to keep Share and
        /// Invert selection.
        /// </summary>
        protected virtual List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            actions.Add(new ActionSheetOption(AppResources.Share, async () => { await SendSelectedItems(); }));
            actions.Add(new ActionSheetOption(AppResources.InvertSelection, InvertSelection));
            return actions;
        }

        /// <summary>
        /// Presents a context menu (ActionSheet) including all available options for selection interaction
        /// </summary>
        private void ShowSelectedItemOptions()
        {
            // Delete appears as the destructive option, and Cancel carries no action.
            var config = new ActionSheetConfig
            {
                Options = AddContextMenuActions(new List<ActionSheetOption>()), //Add here other standard actions together with the item-specific ones
                Cancel = new ActionSheetOption(AppResources.Cancel, null),
                Destructive = new ActionSheetOption(AppResources.Delete, DeleteSelectedItems),
                Title = AppResources.Options,
            };
            _userDialogs.ActionSheet(config);
        }

        protected void InvertSelection()
        {
            // The list is rebuilt from scratch: each visible item is flipped and only those now
            // selected are collected, so 3 items with one selected end with two selected.
            _listOfSelectedItemViewModels.Clear();

            foreach (var itemViewModel in Items)
            {
                itemViewModel.SetSelected(!itemViewModel.IsSelected);
                if (itemViewModel.IsSelected)
                {
                    _listOfSelectedItemViewModels.Add(itemViewModel);
                }
            }

            UpdateToolBarItems();
        }

        protected abstract Task<List<T>> LoadAllFromDataStoreAsync();

        protected virtual async Task DeleteItemAsync(T item)
        {
            try
            {
                // The store removal runs first; if it throws, the item stays in both lists and
                // only a warning is logged, with nothing shown to the user.
                await RemoveItemFromDataStoreAsync(item);
                AllItems.Remove(item);
                Items.Remove(item);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, GetType().Name, nameof(DeleteItemAsync));
            }
        }
        protected abstract Task RemoveItemFromDataStoreAsync(T item);

        private async void DeleteSelectedItems()
        {
            // The Where predicate ignores the item and tests the count, so this loop deletes every
            // item only when more than one is selected; the single case is handled below.
            // DeleteItemAsync changes AllItems and Items but not this list, so the enumeration is
            // not modified during the loop.
            foreach (var item in _listOfSelectedItemViewModels.Where(item => _listOfSelectedItemViewModels.Count > 1))
            {
                await DeleteItemAsync(item);
            }

            if (_listOfSelectedItemViewModels.Count == 1)
            {
                await DeleteItemAsync(_listOfSelectedItemViewModels[0]);
            }

            // The selection is cleared even for items whose deletion failed.
            _listOfSelectedItemViewModels.Clear();
            UpdateToolBarItems();
            RaisePropertyChanged(() => ShowSearchBar);
            RaisePropertyChanged(() => NoItemsAvailableText);
            RaisePropertyChanged(() => NoItemsAvailable);
        }

        protected async Task SendSelectedItems()
        {
            // Copies the selection so the overriding implementation works on a snapshot that the
            // Clear below cannot change.
            var selectedItems = _listOfSelectedItemViewModels.ToList();

            if (selectedItems.Count > 0)
            {
                await SendSelectedItemsAsync(selectedItems);
                // Cleared only after sending completes; the items' IsSelected flags are reset
                // here too.
                _listOfSelectedItemViewModels.Clear();
                foreach (var item in selectedItems)
                {
                    item.SetSelected(false);
                }
                UpdateToolBarItems();
            }
        }
        /// <summary>
        /// By default nothing is sent and the task completes immediately; subclasses override this
        /// to share items.
        /// </summary>
        protected virtual Task SendSelectedItemsAsync(List<T> selectedItems) => Task.FromResult(0);
    }
}
