/*
 * Base view model for a screen listing stored items: it loads them from a data store, filters them
 * by search text, sorts them and tracks which rows the user has selected. Loaded triggers the
 * load, and RefreshList rebuilds Items from AllItems whenever the search text or the data changes.
 * Sorting, deleting and sharing all act on the shared selection list, and each change raises the
 * property notifications that drive the toolbar. Subclasses supply the storage access, the sort
 * keys and the empty-list texts. A collection type that forwards item property changes and a
 * simple picker entry type complete the set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Common
{
    /// <summary>
    /// Base view model for lists
    /// </summary>
    public abstract class ListBaseViewModel<T> : ConnectionBaseViewModel where T : ListItemViewModel
    {
        #region Private variables

        protected readonly IUserDialogs _userDialogs;
        /// <summary>
        /// The one selection list, kept for the view model's lifetime; ListOfSelectedItemViewModels
        /// hands out this same instance, so outside changes alter the selection directly.
        /// </summary>
        private readonly List<T> _listOfSelectedItemViewModels;
        private Command<T> _deleteItemCommand;
        private ICommand _deleteSelectedItemsCommand;
        private ICommand _invertSelectionCommand;
        /// <summary>
        /// The filtered and sorted view of AllItems; RefreshList replaces it with a new collection
        /// rather than editing it.
        /// </summary>
        private ObservableCollection<T> _items;

        private string _searchText;
        private ICommand _sendSelectedItemsCommand;
        private ICommand _showSelectedItemOptionsCommand;

        #endregion Private variables

        #region Constructor

        protected ListBaseViewModel(IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs;
            _listOfSelectedItemViewModels = new List<T>();
            AllItems = new List<T>();
        }

        #endregion Constructor

        #region Enumerations

        public enum SortBy
        {
            Name,

            Time
        }

        #endregion Enumerations

        #region Public properties

        public List<T> ListOfSelectedItemViewModels => _listOfSelectedItemViewModels;
        public SortBy Sortby { get; set; }

        public ObservableCollection<T> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool ShowSearchBar
        {
            // Visible while a filter is typed, even if it matches few rows, or when more than six
            // items are shown; for example, seven items with no search text shows the bar and
            // three items does not.
            get => !string.IsNullOrEmpty(SearchText) || Items != null && Items.Count > 6;
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                // Every keystroke refilters and resorts the whole list.
                RefreshList();
            }
        }

        public string NoItemsAvailableText
        {
            get
            {
                // Tells an empty store apart from a filter that matches nothing: no stored items
                // gives the store text, stored items with none matching gives the filter text, and
                // otherwise the text is empty.
                if (AllItems.Count == 0)
                    return NoItemsAvailableTxt;

                if (Items.Count == 0)
                    return NoItemsAvailableForThisFilterTxt;

                return string.Empty;
            }
        }

        public bool NoItemsAvailable => Items == null || Items.Count == 0;

        public string SortIcon
        {
            get
            {
                switch (Sortby)
                {
                    case SortBy.Name:
                        return "orderedbyname.png";

                    case SortBy.Time:
                        return "orderedbytime.png";

                    default:
                        return "orderedbytime.png";
                }
            }
        }

        public ICommand ItemsSortingCommand
        {
            // A new Command is built on every read, unlike the cached commands below.
            get { return new Command(OnChangeSort); }
        }

        public ICommand ShowSelectedItemOptionsCommand
        {
            get { return _showSelectedItemOptionsCommand ?? (_showSelectedItemOptionsCommand = new Command(ShowSelectedItemOptions)); }
        }

        public ICommand InvertSelectionCommand
        {
            get { return _invertSelectionCommand ?? (_invertSelectionCommand = new Command(InvertSelection)); }
        }

        public ICommand DeleteItemCommand
        {
            get
            {
                // Created once and reused; DeleteItemAsync handles its own errors, so the item
                // leaves the selection even if the store refused the delete.
                _deleteItemCommand = _deleteItemCommand ?? new Command<T>(async i =>
                {
                    await DeleteItemAsync(i);
                    _listOfSelectedItemViewModels.Remove(i);
                    UpdateToolBarItems();
                    await RaisePropertyChanged(nameof(ShowSearchBar));
                });

                return _deleteItemCommand;
            }
        }

        public ICommand DeleteSelectedItemsCommand
        {
            get { return _deleteSelectedItemsCommand ?? (_deleteSelectedItemsCommand = new Command(DeleteSelectedItems)); }
        }

        public ICommand SendSelectedItemsCommand
        {
            get
            {
                return _sendSelectedItemsCommand ??
                       (_sendSelectedItemsCommand = new Command(async () => await SendSelectedItems()));
            }
        }

        public List<T> AllItems { get; set; }
        public bool HasSelection => _listOfSelectedItemViewModels.Count > 0;
        public bool HasSingleSelection => _listOfSelectedItemViewModels.Count == 1;

        /// <summary>
        /// iOS only
        /// </summary>
        public bool ShowIOSSecondaryToolBarItem
        {
            get => HasSelection;
        }

        public bool ShowDeleteToolBarItem => HasSelection;
        public bool ShowInvertSelectionToolBarItem => HasSelection;

        public bool ShowSendCommissioningsReportToolBarItem => HasSelection;

        public bool ShowSendPasswordReportToolBarItem => HasSelection;

        public bool ShowSendSelectedItemsCommandToolBarItem => HasSelection;

        #endregion Public properties

        #region Protected members

        /// <summary>
        /// Sort keys supplied by the subclass; Sort uses the name key with the date key as a second
        /// key, or the date key alone.
        /// </summary>
        protected abstract Func<T, string> ItemSortNameSelector { get; }

        protected abstract Func<T, DateTime> ItemSortDateSelector { get; }

        protected abstract string NoItemsAvailableTxt { get; }

        protected abstract string NoItemsAvailableForThisFilterTxt { get; }

        protected abstract void ClickItemAction(ListItemViewModel selItemViewModel);

        protected abstract Task<List<T>> LoadAllFromDataStoreAsync();

        protected abstract Task RemoveItemFromDataStoreAsync(T item);


        #endregion Protected members

        #region Public members

        /// <summary>
        /// Called after the row has already flipped its IsSelected flag, so the flag tells whether
        /// to add or remove. The cast throws if the row is not a T, and Add does not check for an
        /// existing entry, so each change must be reported once.
        /// </summary>
        public virtual void SelectItemAction(ListItemViewModel selItemViewModel)
        {
            var p = selItemViewModel;
            
            if (p.IsSelected)
            {
                _listOfSelectedItemViewModels.Add((T)p);
            }
            else
            {
                _listOfSelectedItemViewModels.Remove((T)p);
            }
            UpdateToolBarItems();
        }

        private void OnChangeSort()
        {
            // Toggles between the two modes: Name becomes Time and Time becomes Name, and then the
            // current Items are resorted in place.
            Sortby = Sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
            Sort();
            RaisePropertyChanged(nameof(SortIcon));
        }

        #endregion Public members

        #region Private members

        public override async void Loaded()
        {
            base.Loaded();
            await LoadItemsAsync();
        }

        /// <summary>
        /// The loading indicator is hidden in finally, so it never stays up after a failure. If
        /// loading throws, the error is tracked, a dialog is shown and AllItems keeps its previous
        /// contents.
        /// </summary>
        private async Task LoadItemsAsync()
        {
            try
            {
                _userDialogs.ShowLoading();
                AllItems = await LoadAllFromDataStoreAsync();
                RefreshList();
            }
            catch (Exception ex)
            {
                Track.TrackError(ex, GetType().Name, "LoadItemsAsync");
                await _userDialogs.ShowErrorDialogAsync(AppResources.LoadError);
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        protected virtual void RefreshList()
        {
            // Matching is a case-insensitive substring test on Name; for example, the search text
            // "kit" matches an item named "Kitchen".
            var res = string.IsNullOrEmpty(SearchText)
                ? AllItems
                : AllItems.Where(x => x.Name.ToLower().Contains(SearchText.ToLower()));

            // Assigns the field rather than the property, so bindings hear about Items only once,
            // after sorting is done.
            _items = new ObservableCollectionEx<T>(res);
            Sort();
            RaisePropertyChanged(nameof(Items));
            RaisePropertyChanged(nameof(ShowSearchBar));
            RaisePropertyChanged(nameof(NoItemsAvailableText));
            RaisePropertyChanged(nameof(NoItemsAvailable));
        }

        protected virtual void Sort()
        {
            switch (Sortby)
            {
                case SortBy.Name:
                    Items.SortWith2Keys(ItemSortNameSelector, ItemSortDateSelector, false);
                    break;

                case SortBy.Time:
                    Items.Sort(ItemSortDateSelector);
                    break;

                default:
                    // Reached only if Sortby holds a value outside the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Every toolbar flag derives from the selection count, so all of them are re-raised
        /// together after any selection change.
        /// </summary>
        private void UpdateToolBarItems()
        {
            RaisePropertyChanged(nameof(HasSelection));
            RaisePropertyChanged(nameof(HasSingleSelection));

            RaisePropertyChanged(nameof(ShowDeleteToolBarItem));
            RaisePropertyChanged(nameof(ShowInvertSelectionToolBarItem));
            RaisePropertyChanged(nameof(ShowSendCommissioningsReportToolBarItem));
            RaisePropertyChanged(nameof(ShowSendPasswordReportToolBarItem));
            RaisePropertyChanged(nameof(ShowSendSelectedItemsCommandToolBarItem));
            RaisePropertyChanged(nameof(ShowIOSSecondaryToolBarItem));
        }

        /// <summary>
        /// Overrides add to the passed list; the caller ignores the return value and relies on the
        /// list being changed in place.
        /// </summary>
        protected virtual List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            actions.Add(new ActionSheetOption(AppResources.Share, async () => await SendSelectedItems()));
            actions.Add(new ActionSheetOption(AppResources.InvertSelection, () => InvertSelection()));
            return actions;
        }

        private void ShowSelectedItemOptions()
        {
            var actionSheetConfig = new ActionSheetConfig();
            var actions = new List<ActionSheetOption>();
            AddContextMenuActions(actions);
            actionSheetConfig.Options = actions;
            actionSheetConfig.Cancel = new ActionSheetOption(AppResources.Cancel);
            // Delete is set as the destructive option, apart from the options that
            // AddContextMenuActions builds.
            actionSheetConfig.Destructive = new ActionSheetOption(AppResources.Delete, DeleteSelectedItems);
            actionSheetConfig.Title = AppResources.Options;
            _userDialogs.ActionSheet(actionSheetConfig);
        }

        /// <summary>
        /// The selection is rebuilt from the shown Items only, so rows hidden by the current search
        /// are not added back.
        /// </summary>
        protected void InvertSelection()
        {
            _listOfSelectedItemViewModels.Clear();
            foreach (var it in Items)
            {
                it.SetSelected(!it.IsSelected);
                if (it.IsSelected)
                    _listOfSelectedItemViewModels.Add(it);
            }
            UpdateToolBarItems();
        }

        protected virtual async Task DeleteItemAsync(T item)
        {
            try
            {
                // The store is updated first, and the item leaves AllItems and Items only if that
                // succeeds. Failures are logged as warnings and not rethrown.
                await RemoveItemFromDataStoreAsync(item);
                AllItems.Remove(item);
                Items.Remove(item);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, "DeleteItemAsync");
            }
        }

        private async void DeleteSelectedItems()
        {
            // When more than one item is selected the loop deletes each one; with exactly one item
            // the filter yields nothing, and the single item is deleted by the check below.
            foreach (var item in _listOfSelectedItemViewModels.Where(item => _listOfSelectedItemViewModels.Count > 1))
            {
                await DeleteItemAsync(item);
            }

            if (_listOfSelectedItemViewModels.Count == 1)
            {
                await DeleteItemAsync(_listOfSelectedItemViewModels[0]);
            }
            // DeleteItemAsync never touches the selection list, so the list stays unchanged while
            // the loop runs and is cleared only after all deletes have been tried.
            _listOfSelectedItemViewModels.Clear();

            UpdateToolBarItems();
            await RaisePropertyChanged(nameof(ShowSearchBar));
            await RaisePropertyChanged(nameof(NoItemsAvailableText));
            await RaisePropertyChanged(nameof(NoItemsAvailable));
        }

        protected async Task SendSelectedItems()
        {
            // Works on a copy so the sending code gets a list that does not change under it. An
            // empty selection sends nothing.
            var l = _listOfSelectedItemViewModels.ToList();
            if (l.Count > 0)
            {
                await SendSelectedItemsAsync(l);
                foreach (var it in l)
                    it.SetSelected(false);
                _listOfSelectedItemViewModels.Clear();
                UpdateToolBarItems();
            }
        }

        protected virtual Task SendSelectedItemsAsync(List<T> selectedItems)
        {
            // Default is an already completed task that sends nothing; subclasses override it to
            // share the items.
            return Task.FromResult(0);
        }

        #endregion Private members
    }

    [Serializable]
    public class ObservableCollectionEx<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> collection) : base(collection)
        {
            foreach (var item in this)
                item.PropertyChanged += OnItemPropertyChanged;
        }

        /// <summary>
        /// Attaches a handler to every added item and detaches it from every removed item, so
        /// removed items stop raising events through this collection.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems)
                {
                    ((T)newItem).PropertyChanged += OnItemPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems)
                {
                    ((T)oldItem).PropertyChanged -= OnItemPropertyChanged;
                }
            }
            base.OnCollectionChanged(e);
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (T)sender;
            // Builds a Replace event at the item's own index, so bound views redraw that row when
            // one of its properties changes.
            var itemIndex = IndexOf(item);

            var eventArgs = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                 System.Collections.Specialized.NotifyCollectionChangedAction.Replace, item, item, itemIndex);
            OnCollectionChanged(eventArgs);
        }
    }

    public class PickerItemViewModel
    {
        private readonly string _stringRepresentation;

        public PickerItemViewModel(object data, string stringRepresentation)
        {
            _stringRepresentation = stringRepresentation;
            Data = data;
        }

        public object Data { get; set; }

        public override string ToString()
        {
            // Falls back to the data's own text when no representation was given, and gives null
            // when both are null.
            return _stringRepresentation ?? Data?.ToString();
        }
    }
}
