/*
 * Lets the user pick one or several controllers from a list passed in through a Parameter,
 * recording the chosen ids in that parameter's SelectedControllers list. Start rebuilds the item
 * view models from the parameter and pre-selects those whose ids are already listed. Each item
 * reports selection changes to SelectItemAction. Controllers is filtered by SearchText on every
 * read, and the sort command toggles the full list between name order and last-access order.
 * OkCommand calls Cancel and then the caller's OnOk, which reads the ids from the same parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class SelectControllerViewModel : ConnectionBaseViewModel
    {
        private string _searchText;

        private SortBy _sortby;

        /// <summary>
        /// Full, unfiltered list of items. Sorting and selection work on this, never on a filtered
        /// copy.
        /// </summary>
        private readonly ObservableCollection<ControllerItemViewModel> _controllers =
            new ObservableCollectionEx<ControllerItemViewModel>();

        public SelectControllerViewModel()
        {
            Title = AppResources.SelectControllersTitle;
            _sortby = SortBy.Time;
        }

        /// <summary>
        /// With search text, each read returns a new collection of items whose Name contains the
        /// text, ignoring case; for example, "ab" matches "Lab-2". Items added to that copy are not
        /// added to _controllers.
        /// </summary>
        public ObservableCollection<ControllerItemViewModel> Controllers
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText))
                {
                    return _controllers;
                }

                return new ObservableCollectionEx<ControllerItemViewModel>(_controllers.Where(x => x.Name.ToLower().Contains(SearchText.ToLower())));
            }
        }

        /// <summary>
        /// True while searching, or when more than 10 items are visible; for example, 11
        /// controllers show the bar and 10 do not.
        /// </summary>
        public bool ShowSearchBar
        {
            get { return !string.IsNullOrEmpty(SearchText) || (Controllers != null && Controllers.Count > 10); }
        }

        public string SearchText
        {
            get { return _searchText;}
            set
            {
                _searchText = value;
                RaisePropertyChanged(nameof(Controllers));
            }
        }

        /// <summary>
        /// Icon name for the order currently applied.
        /// </summary>
        public string SortIcon
        {
            get
            {
                switch (_sortby)
                {
                    case SortBy.Name:
                        return "orderedbyname.png";
                    default:
                        return "orderedbytime.png";
                }
            }
        }

        /// <summary>
        /// A new Command is created on every read.
        /// </summary>
        public ICommand ControllersSorting
        {
            get
            {
                return new Command(Sort);
            }
        }

        /// <summary>
        /// The criterion is toggled before sorting, so from the initial Time state the first tap
        /// sorts by Name and the next by last access. Notifications are raised afterwards so the
        /// list and the icon refresh.
        /// </summary>
        void Sort()
        {
            ToggleSortCriteria();
            switch (_sortby)
            {
                case SortBy.Name:
                    Utils.Utils.Sort(_controllers, p => p.Name, false);
                    break;

                case SortBy.Time:
                    Utils.Utils.Sort(_controllers, p => p.ControllerInfo.LastAccess, false);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(nameof(Controllers));
            RaisePropertyChanged(nameof(SortIcon));
        }

        void ToggleSortCriteria()
        {
            _sortby = _sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
        }

        public Parameter ClassParameter
        {
            get { return (Parameter) base.ClassParameter; }
        }

        enum SortBy
        {
            Name,
            Time
        }

        /// <summary>
        /// The list is cleared first so that running Start again does not duplicate items.
        /// </summary>
        public override void Start()
        {
            base.Start();

            _controllers.Clear();

            if (ClassParameter.Controllers.Count > 0)
            {
                foreach (var controller in ClassParameter.Controllers)
                {
                    var vm = new ControllerItemViewModel(controller, SelectItemAction, null, true);
                    _controllers.Add(vm);

                    if (ClassParameter.SelectedControllers.Contains(controller.Id))
                    {
                        vm.SetSelected(true);
                    }
                } 
            }
        }

        /// <summary>
        /// Keeps SelectedControllers in step with item selection. A deselected item removes its id.
        /// With single selection, choosing a new item while ids are recorded deselects every other
        /// item and empties the list before adding the new id. For example, with A selected,
        /// choosing B turns the list [A] into [] and then [B]. The Contains check keeps ids unique.
        /// </summary>
        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            var list = ClassParameter.SelectedControllers;

            var item =
                (ControllerItemViewModel) listItemViewModel;
            var id = item.ControllerInfo.Id;


            if (!item.IsSelected)
            {
                list.Remove(id);
                return;
            }

            if (!ClassParameter.AllowMultipleSelection && (list.Count > 0))
            {
                foreach (var vm in _controllers.Where(x => x.IsSelected))
                {
                    if (item == vm)
                        continue;

                    vm.SetSelected(false);
                }
                list.Clear();
            }

            if(!list.Contains(id))
                list.Add(id);
        }

        /// <summary>
        /// False when no parameter was supplied.
        /// </summary>
        public bool IsModal
        {
            get { return ClassParameter != null && ClassParameter.IsModal; }
        }

        public ICommand OkCommand
        {
            get { return new Command(OnOk); }
        }

        /// <summary>
        /// Cancel runs before the callback, and OnOk is skipped when there is no parameter.
        /// </summary>
        private void OnOk()
        {
            Cancel();
            ClassParameter?.OnOk();
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                Controllers = new List<ControllerInfo>();
                SelectedControllers = new List<Guid>();
                AllowMultipleSelection = true;
            }

            public List<ControllerInfo> Controllers { get; set; }

            public List<Guid> SelectedControllers { get; set; }

            public Action OnOk { get; set; }

            public bool AllowMultipleSelection { get; set; }

            /// <summary>
            /// Compares counts only, so it is true when both lists have the same length.
            /// </summary>
            public bool IsAllSelected
            {
                get { return Controllers.Count == SelectedControllers.Count; }
            }
        }
    }
}
