/*
 * Lists the stored projects and handles creating, opening, updating and deleting them through
 * IProjectDataStore. Opening a project first loads its controllers and remembers the row. It then
 * shows ProjectViewModel with OnUpdateProjectAsync as the save callback, which writes the
 * remembered project back and refreshes the row. Creating shows the same page modally in Create
 * mode with a fresh project, whose save callback inserts it and only then adds a row. Store
 * failures in either save path are logged as warnings and shown in error dialogs.
 */
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ProjectsListViewModel : ListBaseViewModel<ProjectItemViewModel>
    {
        private readonly IProjectDataStore _projectDataStore;

        /// <summary>
        /// Set on each click and read later by OnUpdateProjectAsync, so an update always targets
        /// the project that was opened most recently.
        /// </summary>
        private ProjectItemViewModel _currentProjectItemViewModel;

        private ICommand _addNewProjectCommand;
        private ICommand _sendPasswordReportCommand;
        private ICommand _sendCommissioningsReport;

        public ProjectsListViewModel(IProjectDataStore projectDataStore, IUserDialogs userDialogs) : base(userDialogs)
        {
            _projectDataStore = projectDataStore;
            Title = AppResources.Projects;
            Items = new ObservableCollectionEx<ProjectItemViewModel>();
        }

        protected override Func<ProjectItemViewModel, string> ItemSortNameSelector =>
            p => p.Name;

        protected override Func<ProjectItemViewModel, DateTime> ItemSortDateSelector =>
            p => p.Project.CreationDate;

        protected override string NoItemsAvailableTxt => AppResources.NoProjectsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoProjectsAvailableForThisFilter;

        protected override async void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            _currentProjectItemViewModel = (ProjectItemViewModel)selItemViewModel;
            // Controllers are loaded before navigating, so the project handed to the page already
            // has them.
            await _projectDataStore.LoadControllersAsync(_currentProjectItemViewModel.Project);
            ProjectViewModel.Parameter projectParameter = new ProjectViewModel.Parameter(false)
            {
                Project = _currentProjectItemViewModel.Project,
                SaveProject = OnUpdateProjectAsync,
                ViewMode = ViewMode.Default,
                Title = AppResources.Project
            };
            this.ShowViewModel<ProjectViewModel>(projectParameter);
        }

        protected override async Task<List<ProjectItemViewModel>> LoadAllFromDataStoreAsync()
        {
            List<Project> projectItems = await _projectDataStore.LoadAllAsync();
            // Each stored project becomes a row that shares this view model's select and click
            // actions.
            return projectItems.Select(p => new ProjectItemViewModel(p, SelectItemAction, ClickItemAction)).ToList();
        }

        protected override List<ActionSheetOption> AddContextMenuActions(List<ActionSheetOption> actions)
        {
            // The options passed in are kept, and an invert-selection entry is added after them.
            actions.Add(new ActionSheetOption(AppResources.InvertSelection, InvertSelection));
            return actions;
        }

        protected override Task RemoveItemFromDataStoreAsync(ProjectItemViewModel item)
        {
            return _projectDataStore.RemoveAsync(item.Project);
        }

        public ICommand AddNewProjectCommand => _addNewProjectCommand ?? (_addNewProjectCommand = new Command(AddNewProject));

        private void AddNewProject()
        {
            // Only CreationDate is set here, and it is also the value the date sort uses.
            var newProject = new Project()
            {
                CreationDate = DateTime.Now
            };
            ProjectViewModel.Parameter projectParameter = new ProjectViewModel.Parameter(true)
            {
                Project = newProject,
                SaveProject = async () => await SaveNewProjectAsync(newProject),
                ViewMode = ViewMode.Create,
                Title = AppResources.CreateProject
            };
            this.ShowModalViewModel<ProjectViewModel>(projectParameter);
        }

        public ICommand SendPasswordReportCommand => _sendPasswordReportCommand ?? (_sendPasswordReportCommand = new Command(SendPasswordReport));

        private void SendPasswordReport()
        {
        }

        public ICommand SendCommissioningsReport => _sendCommissioningsReport ?? (_sendCommissioningsReport = new Command(SendCommissionings));

        private void SendCommissionings()
        {
            
        }

        private async void OnUpdateProjectAsync()
        {
            try
            {
                await _projectDataStore.UpdateAsync(_currentProjectItemViewModel.Project);
                // The row is told that all its properties changed, because the edits went to the
                // shared Project object rather than through the row.
                _currentProjectItemViewModel.RaiseAllPropertiesChanged();
                await _userDialogs.ShowSuccessDialogAsync(string.Empty);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(ProjectsListViewModel), nameof(OnUpdateProjectAsync));
                await _userDialogs.ShowErrorDialogAsync(AppResources.UpdateProjectError);
            }
        }

        private async Task SaveNewProjectAsync(Project project)
        {
            try
            {
                await _projectDataStore.InsertAsync(project);
                ProjectItemViewModel projectItemViewModel = new ProjectItemViewModel(project, SelectItemAction, ClickItemAction);
                // The row is added only after InsertAsync succeeds, so a failed insert leaves the
                // list unchanged.
                AllItems.Add(projectItemViewModel);
                RefreshList();
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(ProjectsListViewModel), nameof(SaveNewProjectAsync));
                var msg = AppResources.SaveNewProjectError;
                // A SQLiteException whose message is exactly "Constraint" gets a hint about unique
                // project names on a new line, while any other failure shows only the generic save
                // error.
                if (e is SQLite.SQLiteException exc && exc.Message == "Constraint")
                {
                    msg = $"{msg}{Environment.NewLine}{AppResources.UseUniqueProjectName}";
                }
                await _userDialogs.ShowErrorDialogAsync(msg);
            }
        }
    }
}
