/*
 * Edits a password report and shares it as an HTML page: the name and description are filtered to
 * supported ASCII characters and capped in length, and the user picks one source, either a single
 * project or a set of known controllers. Every property reads and writes the PasswordReport held
 * by the Parameter that arrives as ClassParameter, so the caller sees all edits on that same
 * object. Loaded counts stored projects and controllers, and the source-type action sheet depends
 * on those counts. Selection screens get their input through MemoryCache and call back through
 * OnOk handlers, which write the choice into the report and refresh SelectionText and CanSend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class PasswordsReportViewModel : ConnectionBaseViewModel
    {
        readonly IUserDialogs _userDialogs;
        readonly IProjectDataStore _projectDataStore;
        readonly IKnownControllersDataStore _knownControllersDataStore;
        readonly IShareService _shareService;
        /// <summary>
        /// Kept as fields because the OnOk callbacks run later and read back the selection that the
        /// selection screen wrote into these same parameter objects.
        /// </summary>
        SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;
        SelectProjectViewModel.Parameter _selectProjectViewModelParameter;

        /// <summary>
        /// Filled on the first selection request and then reused. SelectionText compares the
        /// selected count against this list to decide when to show "All".
        /// </summary>
        List<ControllerInfo> _controllers;
        List<Project> _projects;

        /// <summary>
        /// Upper bounds applied by the Name and Description setters. Longer input is cut to this
        /// many characters.
        /// </summary>
        const int MaxNameSize = 64;
        const int MaxDescriptionSize = 256;

        public PasswordsReportViewModel(IUserDialogs userDialogs, IShareService shareService, IProjectDataStore projectDataStore, IKnownControllersDataStore knownControllersDataStore)
        {
            _userDialogs = userDialogs;
            _projectDataStore = projectDataStore;
            _knownControllersDataStore = knownControllersDataStore;
            _shareService = shareService;

            Title = AppResources.PasswordsReport;
        }

        public string Name
        {
            get
            {
                return PasswordReport.Name;
            }
            set
            {
                // Only leading whitespace is trimmed, so a trailing space can remain while the
                // user types between words. For example, "  Site A " becomes "Site A ", which is
                // stored, but IsNameValid reports false until the trailing space is gone.
                var newValue = value.GetOnlyAsciiSuportedString().TrimStart();

                if (newValue.Length > MaxNameSize)
                {
                    newValue = newValue.Substring(0, MaxNameSize);
                }

                // Notifications fire only on a real change. IsNameValid and IsOkButtonShown are
                // derived from Name, so they are raised together with it.
                if (newValue != PasswordReport.Name)
                {
                    PasswordReport.Name = newValue;
                    RaisePropertyChanged(() => Name);
                    RaisePropertyChanged(() => IsNameValid);
                    RaisePropertyChanged(() => IsOkButtonShown);
                }
            }
        }

        public bool IsNameValid
        {
            get
            {
                // The name must be non-blank and must not begin or end with a space character.
                // Only the literal ' ' is checked at the ends.
                return !string.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");
            }
        }

        public string Description
        {
            get
            {
                return PasswordReport.Description;
            }
            set
            {
                // Same filtering, leading trim and truncation as Name, with the 256-character cap.
                // No validity flag depends on the description.
                var newValue = value.GetOnlyAsciiSuportedString().TrimStart();

                if (newValue.Length > MaxDescriptionSize)
                {
                    newValue = newValue.Substring(0, MaxDescriptionSize);
                }

                if (newValue != PasswordReport.Description)
                {
                    PasswordReport.Description = newValue;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        public ReportSourceType ReportSourceType
        {
            get
            {
                return PasswordReport.ReportSourceType;
            }
            set
            {
                // Only ReportSourceType itself is raised here. SelectFromSource, SelectionText and
                // CanSend are refreshed by OnFromProjectSelected and OnFromControllersSelected
                // after they set this property.
                if (PasswordReport.ReportSourceType != value)
                {
                    PasswordReport.ReportSourceType = value;
                    RaisePropertyChanged(() => ReportSourceType);
                }
            }
        }

        public bool IsUserPasswordIncluded
        {
            get
            {
                return PasswordReport.IsUserPasswordIncluded;
            }
            set
            {
                if (PasswordReport.IsUserPasswordIncluded != value)
                {
                    PasswordReport.IsUserPasswordIncluded = value;
                    RaisePropertyChanged(() => IsUserPasswordIncluded);
                }
            }
        }

        public bool IsAdminPasswordIncluded
        {
            get
            {
                return PasswordReport.IsAdminPasswordIncluded;
            }
            set
            {
                if (PasswordReport.IsAdminPasswordIncluded != value)
                {
                    PasswordReport.IsAdminPasswordIncluded = value;
                    RaisePropertyChanged(() => IsAdminPasswordIncluded);
                }
            }
        }

        /// <summary>
        /// The OK button is shown exactly when the name passes IsNameValid.
        /// </summary>
        public bool IsOkButtonShown
        {
            get
            {
                return IsNameValid;
            }
        }

        public string SelectFromSource
        {
            get
            {
                switch (ReportSourceType)
                {
                    case ReportSourceType.FromProject:
                        return AppResources.Project;
                    case ReportSourceType.FromControllers:
                        return AppResources.SelectedControllers;
                    default:
                        return string.Empty;
                }
            }
        }

        public string SelectionText
        {
            get
            {
                // Example with five known controllers: five selected gives "All", three gives "3",
                // and a null or empty list gives "0". For a project source the text is the
                // project's name, or empty when no project is chosen.
                switch (ReportSourceType)
                {
                    case ReportSourceType.FromProject:
                        return PasswordReport.Project?.Name ?? string.Empty;
                    case ReportSourceType.FromControllers:
                        var listOfControllerIds = PasswordReport.ListOfControllerIds;
                        if (listOfControllerIds == null || listOfControllerIds.Count == 0)
                        {
                            return 0.ToString();
                        }

                        if (listOfControllerIds.Count == _controllers.Count)
                        {
                            return AppResources.All;
                        }

                        return listOfControllerIds.Count.ToString();
                    default:
                        return string.Empty;
                }
            }
        }

        public PasswordReport PasswordReport
        {
            get
            {
                // ClassParameter must be this class's nested Parameter type, because the cast
                // below throws for any other type.
                var parameter = (Parameter)ClassParameter;
                return parameter.PasswordReport;
            }
        }

        /// <summary>
        /// Both counts stay 0 until the awaits in Loaded finish. While the controller count is 0,
        /// SelectSourceType opens nothing.
        /// </summary>
        int _projectsNumber;

        /// <summary>
        /// async void: the base Loaded runs first, and the two counts are then filled in sequence
        /// without the caller waiting for them.
        /// </summary>
        public async override void Loaded()
        {
            base.Loaded();

            _projectsNumber = await _projectDataStore.CountAllAsync();
            _ControllersNumber = await _knownControllersDataStore.CountAllAsync();
        }

        int _ControllersNumber;

        #region Commands

        public ICommand OkCommand
        {
            // A new Command is built on every get. It closes the view, and the report edits have
            // already been applied to the shared PasswordReport.
            get { return new Command(Close); }
        }

        public bool CanSend
        {
            get
            {
                // Sending needs a chosen project, or at least one selected controller id. Any
                // other source type cannot send.
                var passwordReport = PasswordReport;
                switch (ReportSourceType)
                {
                    case ReportSourceType.FromProject:
                        return passwordReport.Project != null;
                    case ReportSourceType.FromControllers:
                        return passwordReport.ListOfControllerIds != null && passwordReport.ListOfControllerIds.Count > 0;
                }

                return false;
            }
        }

        ICommand _selectFromSourceCommand;
        public ICommand SelectFromSourceCommand
        {
            get
            {
                return _selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () =>
                {
                    await SelectAsync();
                }));
            }
        }

        /// <summary>
        /// Dispatches to the picker for the current source. The exception for an unknown type
        /// propagates out of the command's async lambda.
        /// </summary>
        Task SelectAsync()
        {
            switch (ReportSourceType)
            {
                case ReportSourceType.FromProject:
                    return SelectProjectAsync();
                case ReportSourceType.FromControllers:
                    return SelectControllersAsync();
                default:
                    throw new InvalidOperationException("Invalid ReportSourceType value");
            }
        }

        ICommand _sendReportCommand;
        public ICommand SendReportCommand
        {
            get
            {
                return _sendReportCommand ?? (_sendReportCommand = new Command(SendReport));
            }
        }

        /// <summary>
        /// async void command handler: every failure is caught, tracked and shown as an error
        /// dialog, and the loading indicator is hidden on both paths.
        /// </summary>
        async void SendReport()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                var passwordReport = PasswordReport;
                if (passwordReport.ReportSourceType == ReportSourceType.FromProject)
                {
                    // A project's controllers are loaded from the store only when they have not
                    // been loaded yet, before the HTML page is built from the report.
                    if (passwordReport.Project.Controllers == null)
                    {
                        await _projectDataStore.LoadControllersAsync(passwordReport.Project);
                    }
                }

                var fileContent = passwordReport.GetHtmlPage();

                // When GetHtmlPage returns null or empty, nothing is shared, and the loading
                // indicator is still hidden below.
                if (!string.IsNullOrEmpty(fileContent))
                {
                    // The file name carries the local time as 14 digits: year, month, day, hour,
                    // minute and second.
                    await _shareService.ShareHtmlPageAsync(fileContent, $"PasswordReport-{DateTime.Now:yyyyMMddHHmmss}.html");
                }

                _userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SendReport));

                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        ICommand _selectSourceTypeCommand;
        public ICommand SelectSourceTypeCommand
        {
            get
            {
                return _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));
            }
        }

        void SelectSourceType()
        {
            // With no known controllers, no action sheet is shown, because neither source could
            // produce a report.
            if (_ControllersNumber == 0)
            {
                return;
            }

            var options = new List<ActionSheetOption>();
            var converter = new ReportSourceTypeToNameConverter();

            Func<ReportSourceType, string> getText = (reportSourceType) =>
            {
                // The converter's Convert is called with null target type, parameter and culture.
                // Its result is used as the option label.
                return converter.Convert(reportSourceType, null, null, null).ToString();
            };

            // The project option is offered only when stored projects exist. The controllers
            // option is always added once this point is reached.
            if (_projectsNumber > 0)
                options.Add(new ActionSheetOption(getText(ReportSourceType.FromProject), OnFromProjectSelected));

            options.Add(new ActionSheetOption(getText(ReportSourceType.FromControllers), OnFromControllersSelected));

            var config = new ActionSheetConfig()
            {
                Options = options
            };

            _userDialogs.ActionSheet(config);
        }

        async void OnFromProjectSelected()
        {
            // The picker opens automatically only when no project is chosen yet. The notifications
            // below run once SelectProjectAsync returns, and OnOkSelectProject raises
            // SelectionText and CanSend again when the user confirms.
            ReportSourceType = ReportSourceType.FromProject;

            if (PasswordReport.Project == null)
            {
                await SelectProjectAsync();
            }

            RaisePropertyChanged(() => SelectFromSource);
            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        async void OnFromControllersSelected()
        {
            ReportSourceType = ReportSourceType.FromControllers;

            // A null list means controllers were never chosen. An empty list counts as a choice,
            // so the picker does not reopen for it.
            if (PasswordReport.ListOfControllerIds == null)
            {
                await SelectControllersAsync();
            }

            RaisePropertyChanged(() => SelectFromSource);
            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        ICommand _selectControllersCommand;
        public ICommand SelectControllersCommand
        {
            get
            {
                return _selectControllersCommand ?? (_selectControllersCommand = new Command(async () =>
                {
                    await SelectControllersAsync();
                }));
            }
        }

        async Task SelectControllersAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if (_controllers == null)
                {
                    _controllers = await _knownControllersDataStore.LoadAllAsync();
                }

                var listOfControllerIds = PasswordReport.ListOfControllerIds;

                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(isModal: false)
                {
                    Controllers = _controllers,
                    OnOk = OnOkSelectDevice,
                    SelectedControllers = listOfControllerIds != null ? listOfControllerIds.ToList() : _controllers.Select(d => d.Id).ToList()
                };

                _userDialogs.HideLoading();

                // The picker's input is stored under the target view model's type name just before
                // navigating to it.
                MemoryCache[typeof(SelectControllerViewModel).Name] = _selectDeviceViewModelParameter;
                base.ShowViewModel<SelectControllerViewModel>();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SelectControllersAsync));

                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        void OnOkSelectDevice()
        {
            var selectedControllers = _selectDeviceViewModelParameter.SelectedControllers;

            var passwordReport = PasswordReport;
            passwordReport.ListOfControllerIds = selectedControllers;
            // Keeps the full list's order. For example, controllers 1, 2 and 3 with selection [3,
            // 1] give ListOfControllers [1, 3].
            passwordReport.ListOfControllers = _selectDeviceViewModelParameter.Controllers.Where(d => selectedControllers.Contains(d.Id)).ToList();

            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        ICommand _selectProjectCommand;
        public ICommand SelectProjectCommand
        {
            get
            {
                return _selectProjectCommand ?? (_selectProjectCommand = new Command(async () =>
                {
                    await SelectProjectAsync();
                }));
            }
        }

        async Task SelectProjectAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if (_projects == null)
                {
                    // Loaded once and cached. If the store returns an empty list, the [0] index
                    // below throws, and the catch reports that in the error dialog.
                    _projects = await _projectDataStore.LoadAllAsync();
                }

                var passwordReport = PasswordReport;
                if (passwordReport.Project == null)
                {
                    // Defaults to the first project, so the picker opens with exactly one
                    // preselected id.
                    passwordReport.Project = _projects[0];
                }

                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = new List<int>() { passwordReport.Project.Id },
                };

                _userDialogs.HideLoading();

                MemoryCache[typeof(SelectProjectViewModel).Name] = _selectProjectViewModelParameter;
                base.ShowViewModel<SelectProjectViewModel>();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SelectProjectAsync));

                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        void OnOkSelectProject()
        {
            var passwordReport = PasswordReport;

            var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;

            // Multiple selection is off, so only the first selected id matters. An empty selection
            // clears the project, and CanSend then becomes false.
            if (selectedProjects.Count == 0)
            {
                passwordReport.Project = null;
            }
            else if (passwordReport.Project == null || passwordReport.Project.Id != selectedProjects[0])
            {
                passwordReport.Project = _projects.First(x => x.Id == selectedProjects[0]);
            }

            RaisePropertyChanged(() => SelectionText);
            RaisePropertyChanged(() => CanSend);
        }

        /// <summary>
        /// Each construction creates a fresh, empty PasswordReport. The property has no setter, so
        /// the view model edits this one instance in place.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                PasswordReport = new PasswordReport();
            }

            public PasswordReport PasswordReport { get; }
        }

        #endregion
    }
}
