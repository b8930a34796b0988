/*
 * Shows the projects from the navigation parameter so the user can pick some, filters them by
 * search text and toggles their sort order. Picked project ids are written straight into the
 * parameter's SelectedProjects list. Start builds one item view model per project and marks the
 * items whose ids are already in SelectedProjects. Each item reports selection changes to
 * SelectItemAction, which keeps the id list in step and, when multiple selection is off, clears
 * the other selections. The OK command calls Cancel and then the parameter's OnOk callback, so the
 * caller reads the result from the same Parameter object it passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class SelectProjectViewModel : ConnectionBaseViewModel
    {
        private string _searchText;
        private SortBy _sortby;
        /// <summary>
        /// Holds every item, unfiltered; sorting and selection work on this list, while Projects
        /// may hand out a filtered copy.
        /// </summary>
        readonly ObservableCollection<ProjectItemViewModel> _projects = new ObservableCollectionEx<ProjectItemViewModel>();

        public SelectProjectViewModel()
        {
            Title = Resources.AppResources.SelectProjectViewModel_SelectProjectViewModel_SelectProjectsTitle;
            _sortby = SortBy.Time;
        }

        public ObservableCollection<ProjectItemViewModel> Projects
        {
            get
            {
                // With a search term, each read builds a new collection, so changes made to it are
                // not reflected in _projects. Matching lower-cases both sides, so "lab" matches
                // "Main Lab".
                if (string.IsNullOrEmpty(SearchText))
                    return _projects;
                return new ObservableCollectionEx<ProjectItemViewModel>(_projects.Where(x => x.Name.ToLower().Contains(SearchText.ToLower())));
            }
        }

        public bool ShowSearchBar
        {
            // Stays visible while a search is active, so narrowing the list to ten or fewer items
            // does not hide the box the user is typing in.
            get { return !String.IsNullOrEmpty(SearchText) || (Projects != null && Projects.Count > 10); }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                // The filtered list depends on this value, so only Projects is notified.
                RaisePropertyChanged("Projects");
            }
        }

        public string SortIcon
        {
            get
            {
                return _sortby == SortBy.Name ? "orderedbyname.png" : "orderedbytime.png";
            }
        }

        public ICommand ProjectsSorting
        {
            get
            {
                return new Command(() =>
                {
                    this.Sort();
                });
            }
        }

        /// <summary>
        /// The criterion is flipped before sorting. Because the constructor starts at Time, the
        /// first tap sorts by name and the second by creation date. Both calls pass false to the
        /// shared sort helper.
        /// </summary>
        void Sort()
        {
            // first define the criteria
            ToggleSortCriteria();

            // next, the sort
            switch (_sortby)
            {
                case SortBy.Name:
                    global::Syrovio.Bt.Core.Utils.Utils.Sort(_projects, p => p.Name, false);
                    break;
                case SortBy.Time:
                    global::Syrovio.Bt.Core.Utils.Utils.Sort(_projects, p => p.Project.CreationDate, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Both are raised so the list and the icon that shows the active order update
            // together.
            RaisePropertyChanged("Projects");
            RaisePropertyChanged("SortIcon");
        }

        private void ToggleSortCriteria()
        {
            _sortby = _sortby == SortBy.Name ? SortBy.Time : SortBy.Name;
        }

        public override void Start()
        {
            base.Start();

            // Clearing first lets Start run again without duplicating items.
            _projects.Clear();
            foreach (var p in ClassParameter.Projects)
            {
                var pvm = new ProjectItemViewModel(p, SelectItemAction, null);
                _projects.Add(pvm);

                // Restores the caller's earlier selection, so reopening the view shows it.
                if (ClassParameter.SelectedProjects.Contains(p.Id))
                    pvm.SetSelected(true);
            }
        }

        public new Parameter ClassParameter
        {
            get { return (Parameter)base.ClassParameter; }
        }

        /// <summary>
        /// Treats the item's current IsSelected as the state to apply. Deselecting removes the id.
        /// Selecting in single mode first unselects every other selected item and empties the list,
        /// then adds the id. Example: with [3] selected and AllowMultipleSelection false, selecting
        /// project 7 unselects item 3, clears the list and leaves [7].
        /// </summary>
        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
            var selectedProject = ClassParameter.SelectedProjects;
            var projectVm = (ProjectItemViewModel)listItemViewModel;
            int projectId = projectVm.Project.Id;

            if (projectVm.IsSelected == false)
            {
                selectedProject.Remove(projectId);
            }
            else
            {
                if (ClassParameter.AllowMultipleSelection == false && selectedProject.Count > 0)
                {
                    foreach (ProjectItemViewModel i in _projects.Where(x => x.IsSelected))
                    {
                        if (projectVm != i)
                            i.SetSelected(false);
                    }
                    selectedProject.Clear();
                }

                // Keeps the id list free of duplicates if the same item is reported selected
                // twice.
                if (!selectedProject.Contains(projectId))
                    selectedProject.Add(projectId);
            }
        }

        public ICommand OkCommand
        {
            get
            {
                return new Command(OnOk);
            }
        }

        private void OnOk()
        {
            // Cancel runs before OnOk. The callback reads SelectedProjects, which was already
            // updated as items were toggled.
            Cancel();
            ClassParameter?.OnOk();
        }

        /// <summary>
        /// Caller and view model share this object. Its lists are read and written in place, so the
        /// caller sees the selections without any return value. Defaults are empty lists with
        /// multiple selection allowed.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                : base(isModal)
            {
                Projects = new List<Project>();
                SelectedProjects = new List<int>();
                AllowMultipleSelection = true;
            }

            public List<Project> Projects { get; set; }

            public List<int> SelectedProjects { get; set; }

            public Action OnOk { get; set; }

            public bool AllowMultipleSelection { get; set; }

            public bool IsAllSelected
            {
                // Compares counts only, so it relies on SelectedProjects holding no duplicates and
                // no ids outside Projects.
                get { return Projects.Count == SelectedProjects.Count; }
            }
        }

        private enum SortBy
        {
            Name,
            Time
        }
    }
}
