/*
 * Lets the user pick one or several projects from a list passed in through a Parameter, recording
 * their integer ids in the parameter's SelectedProjects list. Start rebuilds item view models from
 * the parameter and pre-selects those already listed. Each item reports selection changes to
 * SelectItemAction. Projects is filtered by SearchText on every read, and the sort command toggles
 * the full list between name order and creation-date order. OkCommand calls Cancel and then the
 * caller's OnOk, which reads the ids from the same parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class SelectProjectViewModel : ConnectionBaseViewModel
    {
        private string _searchText;

        private SortBy _sortby;

        /// <summary>
        /// Full, unfiltered list. Sorting and selection act on this, not on a filtered copy.
        /// </summary>
        private readonly ObservableCollection<ProjectItemViewModel> _projects =
            new ObservableCollectionEx<ProjectItemViewModel>();

        public SelectProjectViewModel()
        {
            Title = AppResources.SelectProjectViewModel_SelectProjectViewModel_SelectProjectsTitle;
            _sortby = SortBy.Time;
        }

        /// <summary>
        /// With search text, each read builds a new collection of items whose Name contains the
        /// text, ignoring case; for example, "pro" matches "My Project".
        /// </summary>
        public ObservableCollection<ProjectItemViewModel> Projects
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText))
                {
                    return _projects;
                }

                return new ObservableCollectionEx<ProjectItemViewModel>(_projects.Where(x => x.Name.ToLower().Contains(SearchText.ToLower())));
            }
        }

        /// <summary>
        /// True while searching, or when more than 10 projects are visible.
        /// </summary>
        public bool ShowSearchBar
        {
            get { return !string.IsNullOrEmpty(SearchText) || (Projects != null && Projects.Count > 10); }
        }

        public string SearchText
        {
            get { return _searchText;}
            set
            {
                _searchText = value;
                RaisePropertyChanged(nameof(Projects));
            }
        }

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

        public ICommand ProjectsSorting
        {
            get
            {
                return new Command(Sort);
            }
        }

        /// <summary>
        /// The criterion is toggled before sorting, so starting from Time the first tap sorts by
        /// Name and the second by creation date.
        /// </summary>
        void Sort()
        {
            ToggleSortCriteria();
            switch (_sortby)
            {
                case SortBy.Name:
                    Utils.Utils.Sort(_projects, p => p.Name, false);
                    break;

                case SortBy.Time:
                    Utils.Utils.Sort(_projects, p => p.Project.CreationDate, false);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(nameof(Projects));
            RaisePropertyChanged(nameof(SortIcon));
        }

        void ToggleSortCriteria()
        {
            _sortby = _sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
        }

        /// <summary>
        /// The list is cleared so that a repeated Start does not duplicate items. There is no
        /// empty-list guard, unlike the controller picker, but the loop simply does nothing then.
        /// </summary>
        public override void Start()
        {
            base.Start();

            _projects.Clear();

            foreach (var proj in ClassParameter.Projects)
            {
                var vm = new ProjectItemViewModel(proj, SelectItemAction, null);
                _projects.Add(vm);

                if (ClassParameter.SelectedProjects.Contains(proj.Id))
                {
                    vm.SetSelected(true);
                }
            } 
        }

        public Parameter ClassParameter
        {
            get { return (Parameter) base.ClassParameter; }
        }

        /// <summary>
        /// A deselected item removes its id. With single selection, a newly chosen item deselects
        /// all other selected items and empties the list before its own id is added. For example,
        /// [3] becomes [7] when project 7 is chosen. The Contains check keeps ids unique.
        /// </summary>
        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            var list = ClassParameter.SelectedProjects;

            var item = (ProjectItemViewModel) listItemViewModel;
            var id = item.Project.Id;

            if (!item.IsSelected)
            {
                list.Remove(id);
                return;
            }

            if (!ClassParameter.AllowMultipleSelection && (list.Count > 0))
            {
                foreach (var vm in _projects.Where(x => x.IsSelected))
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

        public ICommand OkCommand
        {
            get { return new Command(OnOk); }
        }

        /// <summary>
        /// Cancel runs first, and OnOk is skipped when there is no parameter.
        /// </summary>
        private void OnOk()
        {
            Cancel();
            ClassParameter?.OnOk();
        }

        enum SortBy
        {
            Name,
            Time
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                Projects = new List<Project>();
                SelectedProjects = new List<int>();
                AllowMultipleSelection = true;
            }

            public List<Project> Projects { get; set; }

            public List<int> SelectedProjects { get; set; }

            public Action OnOk { get; set; }

            public bool AllowMultipleSelection { get; set; }

            /// <summary>
            /// Compares counts only, not the ids themselves.
            /// </summary>
            public bool IsAllSelected
            {
                get { return Projects.Count == SelectedProjects.Count; }
            }
        }
    }
}
