/*
 * Edits one project's name and description and opens its controller list. Edits reach the Project
 * only when Save runs, which then calls the caller's SaveProject callback. Name and Description
 * are cleaned on every non-null set, which re-evaluates CanSave and the save command. The
 * controller list shares a ProjectControllersListViewModel.Parameter with this view model, and its
 * HasChanges flag is read here when the view reappears and in CanSave. Project is read through a
 * cast of ClassParameter, so a ProjectViewModel.Parameter must be supplied.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Utils;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ProjectViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Both limits apply after leading whitespace is trimmed, and longer text is cut at the
        /// end.
        /// </summary>
        private const int MaxNameSize = 16;
        private const int MaxDescriptionSize = 64;

        #region Fields

        private readonly ILocationService _locationService;
        private readonly IConnectivity _connectivity;
        private string _name;
        private string _description;
        private Command _saveCommand;
        private ICommand _showControllersCommand;
        private ProjectControllersListViewModel.Parameter _projectsControllersViewModelParameter;

        #endregion

        #region Constructor

        public ProjectViewModel(IConnectivity connectivity, ILocationService locationService)
        {
            Title = AppResources.ControllerInfo;
            _connectivity = connectivity;
            _locationService = locationService;
        }
        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set
            {
                // Null clears the field and returns early, skipping all the notifications below.
                if (value == null)
                {
                    _name = null;
                    return;
                }
                // Example: "  Pump station north 2" trims to 20 characters, if the ASCII filter
                // keeps them all, and is cut to "Pump station nor".
                _name = Utils.Utils.GetOnlyAsciiSupportedString(value).TrimStart();
                if (_name.Length > MaxNameSize)
                {
                    _name = _name.Substring(0, MaxNameSize);
                }
                // Raises Name only when cleaning changed the input, so the bound entry is
                // rewritten with the corrected text.
                if (value != _name)
                {
                    RaisePropertyChanged(nameof(Name));
                }
                RaisePropertyChanged(nameof(IsNameValid));
                RaisePropertyChanged(nameof(CanSave));
                _saveCommand?.ChangeCanExecute();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (value == null)
                {
                    _description = null;
                    return;
                }
                _description = Utils.Utils.GetOnlyAsciiSupportedString(value).TrimStart();
                if (_description.Length > MaxDescriptionSize)
                {
                    _description = _description.Substring(0, MaxDescriptionSize);
                }
                if (value != _description)
                {
                    RaisePropertyChanged(nameof(Description));
                }
                RaisePropertyChanged(nameof(CanSave));
                _saveCommand?.ChangeCanExecute();
            }
        }
        #endregion

        public ICommand UpdateLocationCommand => new Command(UpdateLocationAsync);

        /// <summary>
        /// Because this is async void, failures are handled here: the catch shows the message in a
        /// dialog and logs a warning.
        /// </summary>
        private async void UpdateLocationAsync()
        {
            if (!_locationService.IsLocationAvailable)
            {
                UserDialogs.Toast(AppResources.LocationPermission);
                return;
            }

            try
            {
                // Cancelling the progress dialog cancels this token, which is passed to
                // GetLocationAsync.
                var cts = new CancellationTokenSource();
                var cfg = new ProgressDialogConfig
                {
                    AutoShow = true,
                    CancelText = AppResources.Cancel,
                    IsDeterministic = false,
                    MaskType = MaskType.Gradient,
                    Title = AppResources.FindingLocation,
                    OnCancel = cts.Cancel
                };
                using (UserDialogs.Progress(cfg))
                {
                    var location = await _locationService.GetLocationAsync(cts.Token);
                    var project = Project;
                    project.Latitude = location.Latitude;
                    project.Longitude = location.Longitude;
                    // Location is raised as soon as the coordinates are stored, so they appear
                    // even if the address step then fails or is skipped.
                    await RaisePropertyChanged(nameof(Location));
                    var ret = await _locationService.UpdateStreetAddressAsync(location);
                    // The street address is copied only with a network connection and a true
                    // result from UpdateStreetAddressAsync; otherwise the coordinates remain the
                    // shown location.
                    if (_connectivity.IsConnected && ret == true)
                    {
                        project.StreetAddress = location.StreetAddress;
                        await RaisePropertyChanged(nameof(Location));
                    }
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
                Track.TrackWarning(ex, nameof(ProjectViewModel), nameof(UpdateLocationAsync));
            }
        }

        public string Location
        {
            get
            {
                var project = Project;
                var loc = project.Location;
                // Order of choice: with no location the no-coordinates text, then a stored street
                // address, then latitude and longitude separated by three spaces.
                if (loc == null)
                {
                    return AppResources.NotGpsCoordinates;
                }
                if (!string.IsNullOrEmpty(project.StreetAddress))
                {
                    return project.StreetAddress;
                }
                return loc.HumanReadableLatitude + "   " + loc.HumanReadableLongitude;
            }
        }

        public bool IsNameValid => !string.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");

        public bool CanSave
        {
            get
            {
                var project = Project;
                // && binds tighter than ||, so saving is possible when a changed name is valid,
                // when the description changed, or when the controller list reports changes.
                // Example: with only the description edited, the result is true.
                return project.Name != _name && IsNameValid || project.Description != _description || _projectsControllersViewModelParameter != null && _projectsControllersViewModelParameter.HasChanges;
            }
        }

        public string CommissioningsCount { get; set; }

        public override void Start()
        {
            base.Start();
            // Going through the setters cleans the stored values too. A stored name over 16
            // characters therefore shows truncated and makes CanSave true. With no parameter, the
            // fields are cleared.
            if (ClassParameter != null)
            {
                Name = Project.Name;
                Title = ((Parameter)ClassParameter).Title;
                Description = Project.Description;
            }
            else
            {
                Name = null;
                Title = null;
                Description = null;
            }
        }


        #region Commands

        /// <summary>
        /// The button is disabled while busy or when CanSave is false, and Save repeats the name
        /// and busy checks itself.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await Save(), () => CanSave && !IsBusy));

        private async Task Save()
        {
            if (!IsNameValid)
            {
                await UserDialogs.ConfirmAsync(AppResources.NameOfProjectIsMandatoryMessage);
                return;
            }

            if (IsBusy)
            {
                return;
            }
            try
            {
                IsBusy = true;
                _saveCommand?.ChangeCanExecute();
                var project = Project;
                project.Name = Name;
                project.Description = Description;
                // After the fields are copied, clearing HasChanges makes CanSave false, because
                // the project and the fields now match.
                if (_projectsControllersViewModelParameter != null)
                {
                    _projectsControllersViewModelParameter.HasChanges = false;
                }
                // In Create mode Cancel runs; otherwise CanSave is raised again so the save button
                // disables. In both cases the SaveProject callback runs afterwards, with the
                // fields already copied.
                if (((Parameter)ClassParameter).ViewMode == ViewMode.Create)
                {
                    Cancel();
                }
                else
                {
                    await RaisePropertyChanged(nameof(CanSave));
                }
                ((Parameter)ClassParameter).SaveProject?.Invoke();
            }
            finally
            {
                // Runs even if the callback throws, so IsBusy and the command state are always
                // restored.
                IsBusy = false;
                _saveCommand?.ChangeCanExecute();
            }
        }

        #endregion

        #region Properties

        public Project Project => ((Parameter)ClassParameter).Project;

        public ICommand ShowControllersCommand => _showControllersCommand ?? (_showControllersCommand = new Command(ShowControllersAsync));

        private async void ShowControllersAsync()
        {
            try
            {
                // The parameter is kept so that ViewAppearing and CanSave can read its HasChanges
                // after the list closes. The list edits this same Project's controller collection.
                _projectsControllersViewModelParameter = new ProjectControllersListViewModel.Parameter(Project, false) { IsAddRemoveAllowed = true, IsViewingControllerInfoAllowed = true };
                await ShowViewModel<ProjectControllersListViewModel>(_projectsControllersViewModelParameter);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(ProjectViewModel), nameof(ShowControllersAsync));
                await UserDialogs.ShowErrorDialogAsync(e.Message);
            }
        }

        #endregion

        #region CyclingMethods
        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Only when the controller list changed does this refresh the controller count and the
            // save button.
            if (_projectsControllersViewModelParameter?.HasChanges == true)
            {
                await RaisePropertyChanged(nameof(ControllerIds));
                await RaisePropertyChanged(nameof(CanSave));
                _saveCommand?.ChangeCanExecute();
            }
        }
        #endregion

        /// <summary>
        /// The number of attached controllers as text, or null when the project has no controller
        /// list.
        /// </summary>
        public string ControllerIds => Project.Controllers?.Count.ToString();

        #region Classes

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            /// <summary>
            /// Hides the base ViewMode; Save reads this one through its cast to Parameter.
            /// </summary>
            public new ViewMode ViewMode { get; set; }
            public Project Project { get; set; }
            public Action SaveProject { get; set; }
            public string Title { get; set; }
        }

        #endregion

    }
}
