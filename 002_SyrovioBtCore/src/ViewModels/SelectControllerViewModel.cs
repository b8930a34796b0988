/*
 * Lets the user choose controllers from a list the caller passes in, with a search filter and a
 * toggle between name and time order. Start turns each ControllerInfo in the Parameter into an
 * item and marks those whose Id is already in SelectedControllers. Toggling items then edits that
 * same list, so the caller reads the result from its own Parameter. The OK command calls Cancel
 * and then the caller's OnOk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class SelectControllerViewModel : ConnectionBaseViewModel
    {
        private string _searchText;
        private SortBy _sortby;

        private enum SortBy
        {
            Name,
            Time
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
            /// Compares only the counts; for example, 4 controllers and 4 selected ids gives true.
            /// </summary>
            public bool IsAllSelected
            {
                get { return Controllers.Count == SelectedControllers.Count; }
            }
        }
        
        public SelectControllerViewModel()
        {
            Title = AppResources.SelectControllersTitle;
            _sortby = SortBy.Time;
        }
        
        private readonly ObservableCollection<ControllerItemViewModel> _controllers = new ObservableCollectionEx<ControllerItemViewModel>();
        /// <summary>
        /// Without search text this is the backing collection itself. With text it is a new
        /// filtered copy on every read, matching names case-insensitively by lowering both sides,
        /// so "ab" matches "Cabin".
        /// </summary>
        public ObservableCollection<ControllerItemViewModel> Controllers
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText))
                    return _controllers;
                
                return new ObservableCollectionEx<ControllerItemViewModel>(_controllers.Where(x => x.Name.ToLower().Contains(SearchText.ToLower())));
            }
        }

        public bool ShowSearchBar
        {
            // Shown while a search is active, or when the current list has more than 10 entries,
            // such as 11 controllers.
            get { return !string.IsNullOrEmpty(SearchText) || (Controllers != null && Controllers.Count > 10); }
        }
        
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value; 
                // Controllers is computed from SearchText, so its change notification is raised
                // here by hand.
                RaisePropertyChanged("Controllers");
            }
        }

        public string SortIcon => _sortby == SortBy.Name ? "orderedbyname.png" : "orderedbytime.png";
        
        public ICommand ControllersSorting => new Command(Sort);

        /// <summary>
        /// The criterion is toggled before sorting, so starting from Time the first tap sorts by
        /// name and the next by last access. Both properties are raised afterwards because the list
        /// and the icon depend on _sortby.
        /// </summary>
        private void Sort()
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

            RaisePropertyChanged("Controllers");
            RaisePropertyChanged("SortIcon");
        }

        private void ToggleSortCriteria()
        {
            _sortby = (_sortby == SortBy.Name) ? SortBy.Time : SortBy.Name;
        }

        /// <summary>
        /// Hides the base property with a typed cast; Start and the selection handler depend on it
        /// being a Parameter.
        /// </summary>
        public new Parameter ClassParameter
        {
            get { return (Parameter) base.ClassParameter; }
        }

        /// <summary>
        /// Clears the backing list before rebuilding it, so running Start again doesn't pile up
        /// entries.
        /// </summary>
        public override void Start() 
        {
            base.Start();
            
            //created controller list
            _controllers.Clear();

            if (ClassParameter.Controllers.Count > 0)
            {
                foreach (ControllerInfo controllerInfo in ClassParameter.Controllers)
                {
                    ControllerItemViewModel item = new ControllerItemViewModel(controllerInfo, SelectItemAction, null);
                    _controllers.Add(item);
                    if (ClassParameter.SelectedControllers.Contains(controllerInfo.Id))
                    {
                        item.SetSelected(true);
                    }
                }
            }
        }

        /// <summary>
        /// Deselecting removes the id. In single-selection mode, selecting first unselects every
        /// other item and clears the list, so [A] followed by choosing B leaves [B]. The Contains
        /// check keeps ids unique.
        /// </summary>
        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            List<Guid> selectedItems = ClassParameter.SelectedControllers;

            ControllerItemViewModel controllerVm = (ControllerItemViewModel)listItemViewModel;
            Guid controllerId = controllerVm.ControllerInfo.Id;
            if (!controllerVm.IsSelected)
            {
                selectedItems.Remove(controllerId);
                return;
            }

            if (!ClassParameter.AllowMultipleSelection)
            {
                if (selectedItems.Count > 0)
                {
                    foreach (ControllerItemViewModel selectedVm in _controllers.Where(x => x.IsSelected && x != controllerVm))
                    {
                        selectedVm.SetSelected(false);
                    }

                    selectedItems.Clear();
                }
            }

            if (!selectedItems.Contains(controllerId))
            {
                selectedItems.Add(controllerId);
            }
        }

        /// <summary>
        /// False when no parameter is set.
        /// </summary>
        public bool IsModal => ClassParameter != null && ClassParameter.IsModal;
        
        public ICommand OkCommand => new Command(OnOk);

        private void OnOk()
        {
            Cancel();

            ClassParameter?.OnOk?.Invoke();
        }
    }
}
