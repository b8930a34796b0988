/*
 * Edits a project's name and description and lets the user attach a GPS position and street
 * address to it, working on the Project handed in through Parameter. Start copies the project's
 * name and description into editable fields. The Name and Description setters clean up input and
 * refresh CanSave and the save command. Save writes the fields back into the Project and then runs
 * the caller's SaveProject callback. ShowControllersCommand opens a controller list for the same
 * project, and on return Resumed uses that page's HasChanges flag to refresh the count and the
 * save state.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ProjectViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Upper bounds, in characters after filtering and leading-space trimming, that the Name
        /// and Description setters cut input down to.
        /// </summary>
        const int MaxNameSize = 16;
        const int MaxDescriptionSize = 64;

        private readonly ILocationService _locationService;
        private readonly IConnectivity _connectivity;
        private readonly IUserDialogs _userDialogs;


        private string _name;
        private string _description;
        private Command _saveCommand;
        /// <summary>
        /// Kept after ShowControllersAsync so Resumed and CanSave can see whether the controller
        /// list page changed the project's controllers; it stays null until that page is first
        /// opened.
        /// </summary>
        private ProjectControllersListViewModel.Parameter _projectsControllersViewModelParameter;
        private ICommand _showControllersCommand;

        public ProjectViewModel(IUserDialogs userDialogs, IConnectivity connectivity, ILocationService locationService)
        {
            this.Title = AppResources.ControllerInfo;
            _userDialogs = userDialogs;
            _connectivity = connectivity;
            _locationService = locationService;
        }

        public string Name
        {
            get { return _name; }
            // A non-null value is passed through GetOnlyAsciiSuportedString, loses its leading
            // whitespace and is cut to MaxNameSize. For example, if the filtered text is "  Garden
            // pump station north", it becomes "Garden pump stat". Trailing spaces survive here,
            // and IsNameValid then rejects them.
            set
            {
                if (value == null)
                {
                    _name = null;
                }
                else
                {
                    _name = value.GetOnlyAsciiSuportedString().TrimStart();

                    if (_name.Length > MaxNameSize)
                        _name = _name.Substring(0, MaxNameSize);
                    // Name is raised only when the cleanup changed the text, so a bound entry is
                    // pushed the corrected value instead of keeping what was typed.
                    if (value != _name)
                        RaisePropertyChanged(() => Name);

                    RaisePropertyChanged(() => IsNameValid);
                    RaisePropertyChanged(() => CanSave);
                    // The save command caches its can-execute state, so it has to be told to
                    // re-evaluate CanSave after every edit.
                    _saveCommand?.ChangeCanExecute();
                }
            }
        }

        public string Description
        {
            get { return _description; }
            // Follows the Name setter with MaxDescriptionSize as the limit. Only CanSave depends
            // on the description, so IsNameValid is not raised here.
            set
            {
                if (value == null)
                {
                    _description = null;
                }
                else
                {
                    _description = value.GetOnlyAsciiSuportedString().TrimStart();

                    if (_description.Length > MaxDescriptionSize)
                        _description = _description.Substring(0, MaxDescriptionSize);
                    if (value != _description)
                        RaisePropertyChanged(() => Description);
                    RaisePropertyChanged(() => CanSave);
                    _saveCommand?.ChangeCanExecute();
                }
            }
        }

        /// <summary>
        /// A new Command is built on each read of this property.
        /// </summary>
        public ICommand UpdateLocationCommand => new Command(UpdateLocationAsync);

        /// <summary>
        /// Runs from UpdateLocationCommand as async void, so failures are handled inside. Without
        /// location access it only shows a toast and leaves the project unchanged.
        /// </summary>
        private async void UpdateLocationAsync()
        {
            if (!_locationService.IsLocationAvailable)
            {
                _userDialogs.Toast(AppResources.LocationPermission);
                return;
            }

            try
            {
                // Cancelling the progress dialog cancels this token, which is passed to
                // GetLocationAsync.
                var cancelSrc = new CancellationTokenSource();

                var progressDialogConfig = new ProgressDialogConfig
                {
                    AutoShow = true,
                    CancelText = AppResources.Cancel,
                    IsDeterministic = false,
                    MaskType = MaskType.Clear,
                    Title = AppResources.FindingLocation,
                    OnCancel = cancelSrc.Cancel
                };

                using (_userDialogs.Progress(progressDialogConfig))
                {
                    var currentLocation = await _locationService.GetLocationAsync(cancelSrc.Token);
                    // Coordinates are stored on the shared Project right away and Location is
                    // raised, so they appear even if the address lookup fails or the device is
                    // offline.
                    var project = Project;
                    project.Latitude = currentLocation.Latitude;
                    project.Longitude = currentLocation.Longitude;

                    RaisePropertyChanged(() => Location);
                    
                    var streetAddressSuccess = await _locationService.UpdateStreetAddressAsync(currentLocation);
                    // The street address is copied only when the lookup succeeded and the device
                    // is online. Otherwise Location keeps showing whatever StreetAddress the
                    // project already had, or the new coordinates if it had none.
                    if (_connectivity.IsConnected && streetAddressSuccess)
                    {
                        project.StreetAddress = currentLocation.StreetAddress;
                        RaisePropertyChanged(() => Location);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are shown in a dialog, with 2000 as its second argument, and are also
                // logged as a warning.
                await _userDialogs.ShowErrorDialogAsync(exception.Message, 2000);
                Track.TrackWarning(exception, "ProjectViewModel", "UpdateLocationAsync");
            }
        }



        public  string Location
        {
            // Picks the text shown for the project's position. It shows a placeholder when the
            // project has no Location. Otherwise it shows the stored street address, or, when that
            // is empty, both readable coordinates separated by three spaces.
            get
            {
                var project = this.Project;
                var loc     = project.Location;

                if (loc == null)
                {
                    return AppResources.NotGpsCoordinates;
                }

                if (!string.IsNullOrEmpty(project.StreetAddress))
                {
                    return project.StreetAddress;
                }

                return $"{loc.HumanReadableLatitude}   {loc.HumanReadableLongitude}";


            }
        }

        public bool IsNameValid
        {
            get
            {
                // Rejects null or blank names and names with a leading or trailing space. Since
                // the setter trims only the start, a name such as "Pump " is the usual case that
                // fails here.
                return !string.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");
            }
        }

        public bool CanSave
        {
            get
            {
                // Saving is offered when the edited name differs from the project's and is valid,
                // when the description differs, or when the controller list page reported changes.
                // For example, renaming "Pump" to "Pump " gives false, because that name is
                // invalid, unless the description also changed.
                Project project = Project;
                if ((project.Name != _name && IsNameValid) ||
                    project.Description != _description ||
                   (_projectsControllersViewModelParameter != null && _projectsControllersViewModelParameter.HasChanges))
                {
                    return true;
                }
                return false;
            }
        }

        public string CommissioningsCount { get; set; }


        /// <summary>
        /// With a parameter, the editable fields and the title are loaded from it. The setters run,
        /// so loaded values are cleaned up too, and for non-null values CanSave is refreshed.
        /// Without a parameter, all three are reset to null.
        /// </summary>
        public override void Start()
        {
            base.Start();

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

        /// <summary>
        /// The command is created once and cached in _saveCommand, which is what the setters and
        /// Save call ChangeCanExecute on. It can run only while CanSave holds and no save is in
        /// progress.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(
            async () => { await Save(); },
            () => {
                return (CanSave && !IsBusy);
            }));

        /// <summary>
        /// An invalid name shows the mandatory-name message and returns before anything is written.
        /// IsBusy stops a second run while one is in progress, and the finally block always clears
        /// it and refreshes the command.
        /// </summary>
        private async Task Save()
        {
            if (!IsNameValid)
            {
                await _userDialogs.ConfirmAsync(AppResources.NameOfProjectIsMandatoryMessage);
                return;
            }
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                _saveCommand?.ChangeCanExecute();

                // The edited fields are written straight into the Project object shared with the
                // caller; persisting it is left to the SaveProject callback invoked at the end.
                Project project = Project;
                project.Name = Name;
                project.Description = Description;


                // Clearing HasChanges lets CanSave fall back to false once the name and
                // description match the project.
                if (_projectsControllersViewModelParameter != null)
                {
                    _projectsControllersViewModelParameter.HasChanges = false;
                }
                // In Create mode Cancel is called instead of refreshing CanSave. In both modes
                // SaveProject runs afterwards.
                if (((Parameter)ClassParameter).ViewMode == ViewMode.Create)
                {
                    Cancel();
                }
                else
                {
                    RaisePropertyChanged(() => CanSave);
                }
                ((Parameter)ClassParameter).SaveProject?.Invoke();
            }
            finally
            {
                IsBusy = false;
                _saveCommand?.ChangeCanExecute();
            }
        }

        public ICommand ShowControllersCommand => _showControllersCommand ?? (_showControllersCommand = new Command(ShowControllersAsync));
        /// <summary>
        /// Builds a fresh parameter for the same Project that allows adding, removing and viewing
        /// controllers. It is kept so Resumed can read its HasChanges on return. Navigation errors
        /// are logged and shown to the user.
        /// </summary>
        private async void ShowControllersAsync()
        {
            try
            {
                _projectsControllersViewModelParameter = new ProjectControllersListViewModel.Parameter(Project, false)
                {
                    IsAddRemoveAllowed = true,
                    IsViewingControllerInfoAllowed = true
                };
                this.ShowViewModel<ProjectControllersListViewModel>(_projectsControllersViewModelParameter);
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, "ProjectViewModel", "ShowControllersAsync");
                await _userDialogs.ShowErrorDialogAsync(e.Message, 2000);
            }
        }

        /// <summary>
        /// When the controller list page reports changes, the controller count, CanSave and the
        /// save command are refreshed.
        /// </summary>
        public override void Resumed()
        {
            base.Resumed();

            if (_projectsControllersViewModelParameter?.HasChanges ?? false)
            {
                RaisePropertyChanged(() => ControllerIds);
                RaisePropertyChanged(() => CanSave);
                _saveCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Every member that uses the project reads it through this cast, so ClassParameter has to
        /// be this view model's Parameter.
        /// </summary>
        public Project Project => ((Parameter)ClassParameter).Project;

        public string ControllerIds
        {
            get
            {
                // Returns the number of controllers as text, or null when the project has no
                // controller list.
                var controllers = Project.Controllers;

                return controllers?.Count.ToString();
            }
        }

        /// <summary>
        /// Input from the opening page: the Project to edit (changed in place), the view mode, the
        /// title to show and a callback run after each save.
        /// </summary>
        public new class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public ViewMode ViewMode { get; set; }
            public Project Project { get; set; }
            public Action SaveProject { get; set; }
            public string Title { get; set; }
        }
    }
}
