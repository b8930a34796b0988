/*
 * Builds a password report held in the view model's navigation parameter and shares it as an HTML
 * page. The user picks a source (one project or a set of known controllers) from an action sheet,
 * then a selection screen opens. That screen's parameter object is stored in MemoryCache under the
 * screen's name, and its OnOk callback writes the choice back into the report and raises change
 * notifications. Loaded counts projects and known controllers, and SelectSourceType uses those
 * counts to decide which options to offer. Project and controller lists are loaded on first
 * selection and reused afterwards.
 */
using Xamarin.Forms;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Models.App;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Contracts;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Contracts.Persistence;
using System.Windows.Input;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.ViewModels
{
    public class PasswordsReportViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Character limits applied by the Name and Description setters, which cut longer input to
        /// this length rather than rejecting it.
        /// </summary>
        private const int MaxNameSize = 64;
        private const int MaxDescriptionSize = 256;

        private readonly IProjectDataStore _projectDataStore;
        private readonly IKnownControllersDataStore _knownControllersDataStore;
        private readonly IShareService _shareService;

        /// <summary>
        /// Parameter objects handed to the selection screens; kept as fields so the OnOk callbacks
        /// can read the user's selection back from the same instance.
        /// </summary>
        private SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;

        /// <summary>
        /// Filled from the data stores on the first selection and reused by every later selection
        /// in this view model.
        /// </summary>
        private List<ControllerInfo> _controllers;
        private List<Project> _projects;
        /// <summary>
        /// Set by Loaded; until both awaits finish they stay zero, and SelectSourceType then shows
        /// no sheet.
        /// </summary>
        private int _projectsNumber;
        private int _ControllersNumber;
        private ICommand _selectFromSourceCommand;
        private ICommand _sendReportCommand;
        private ICommand _selectSourceTypeCommand;
        private ICommand _selectControllersCommand;
        private ICommand _selectProjectCommand;

        public PasswordsReportViewModel(IShareService shareService, IProjectDataStore projectDataStore, IKnownControllersDataStore knownControllersDataStore)
        {
            _projectDataStore = projectDataStore;
            _knownControllersDataStore = knownControllersDataStore;
            _shareService = shareService;
            Title = AppResources.PasswordsReport;
        }

        public string Name
        {
            get => PasswordReport.Name;
            set
            {
                // Input goes through GetOnlyAsciiSupportedString, loses leading whitespace, then
                // is cut to 64 characters; e.g. "  Site A" becomes "Site A". Trailing spaces
                // survive, and IsNameValid then reports the name as invalid.
                string newValue = Utils.Utils.GetOnlyAsciiSupportedString(value).TrimStart();
                if (newValue.Length > MaxNameSize)
                {
                    newValue = newValue.Substring(0, MaxNameSize);
                }

                // Notifies only on a real change; IsNameValid is raised too because it is derived
                // from Name.
                if (newValue != PasswordReport.Name)
                {
                    PasswordReport.Name = newValue;
                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(IsNameValid));
                }
            }
        }

        /// <summary>
        /// False for null, empty or all-whitespace names and for names starting or ending with a
        /// space character.
        /// </summary>
        public bool IsNameValid => !String.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");

        public string Description
        {
            get => PasswordReport.Description;
            set
            {
                // Same filtering and trimming as Name but with the 256 limit; no validity rule
                // applies to the description.
                string newValue = Utils.Utils.GetOnlyAsciiSupportedString(value).TrimStart();
                if (newValue.Length > MaxDescriptionSize)
                {
                    newValue = newValue.Substring(0, MaxDescriptionSize);
                }

                if (newValue != PasswordReport.Description)
                {
                    PasswordReport.Description = newValue;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        public ReportSourceType ReportSourceType
        {
            get => PasswordReport.ReportSourceType;
            set
            {
                // Only this property is raised here; SelectFromSource, SelectionText and CanSend
                // are raised by the OnFrom...Selected handlers after they set the source type.
                if (PasswordReport.ReportSourceType != value)
                {
                    PasswordReport.ReportSourceType = value;
                    RaisePropertyChanged(nameof(ReportSourceType));
                }
            }
        }

        public bool IsUserPasswordIncluded
        {
            get => PasswordReport.IsUserPasswordIncluded;
            set
            {
                if (PasswordReport.IsUserPasswordIncluded != value)
                {
                    PasswordReport.IsUserPasswordIncluded = value;
                    RaisePropertyChanged(nameof(IsUserPasswordIncluded));
                }
            }
        }

        public bool IsAdminPasswordIncluded
        {
            get => PasswordReport.IsAdminPasswordIncluded;
            set
            {
                if (PasswordReport.IsAdminPasswordIncluded != value)
                {
                    PasswordReport.IsAdminPasswordIncluded = value;
                    RaisePropertyChanged(nameof(IsAdminPasswordIncluded));
                }
            }
        }

        public bool IsOkButtonShown => IsNameValid;

        public string SelectFromSource
        {
            get
            {
                // Label for the source row; any source type other than the two handled gives an
                // empty string.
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
                switch (ReportSourceType)
                {
                    case ReportSourceType.FromProject:
                        return PasswordReport.Project?.Name ?? string.Empty;
                    case ReportSourceType.FromControllers:
                        // Null or empty selection shows "0"; a selection whose count equals the
                        // cached controller list shows "All"; otherwise the count, e.g. 3 of 5
                        // controllers shows "3". Only counts are compared, not ids.
                        List<Guid> listOfDevices = PasswordReport.ListOfControllerIds;
                        if (listOfDevices == null || listOfDevices.Count == 0)
                        {
                            return 0.ToString();
                        }
                        else if (listOfDevices.Count == _controllers.Count)
                        {
                            return AppResources.All;
                        }
                        else
                        {
                            return listOfDevices.Count.ToString();
                        }
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// The report lives inside the navigation parameter, so edits made here land in the object
        /// whoever built the Parameter holds; the cast throws if ClassParameter is another type.
        /// </summary>
        public PasswordReport PasswordReport => ((Parameter) ClassParameter).PasswordReport;

        /// <summary>
        /// async void: base.Loaded runs first, and the two counts are stored only after the awaits
        /// finish, after this method has returned to its caller.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            _projectsNumber = await _projectDataStore.CountAllAsync();
            _ControllersNumber = await _knownControllersDataStore.CountAllAsync();
        }

        /// <summary>
        /// A new Command is created on every read, unlike the cached commands below.
        /// </summary>
        public ICommand OkCommand => new Command(async () => await Close());

        public bool CanSend
        {
            get
            {
                // Sending needs a project for FromProject or at least one controller id for
                // FromControllers; with a null list, null > 0 evaluates to false.
                var passwordReport = PasswordReport;
                switch (ReportSourceType)
                {
                    case ReportSourceType.FromProject:
                        return passwordReport.Project != null;
                    case ReportSourceType.FromControllers:
                        return passwordReport.ListOfControllerIds?.Count > 0;
                    default:
                        return false;
                }
            }
        }

        public ICommand SelectFromSourceCommand => _selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () => await SelectAsync()));

        private Task SelectAsync()
        {
            // Any source type other than the two handled throws InvalidOperationException.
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

        public ICommand SendReportCommand => _sendReportCommand ?? (_sendReportCommand = new Command(SendReport));

        /// <summary>
        /// async void, so errors are handled here: logged as a warning, the loading overlay hidden,
        /// and the message shown in an error dialog.
        /// </summary>
        private async void SendReport()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);
                PasswordReport passwordReport = PasswordReport;
                // When the project's Controllers list is still null, it is loaded into the project
                // before GetHtmlPage reads the report.
                if (passwordReport.ReportSourceType == ReportSourceType.FromProject && passwordReport.Project.Controllers == null)
                {
                    await _projectDataStore.LoadControllersAsync(passwordReport.Project);
                }

                var htmlPage = ReportUtilities.GetHtmlPage(passwordReport);
                // An empty page is not shared, but the loading overlay is still hidden.
                if (!string.IsNullOrEmpty(htmlPage))
                {
                    // The file name carries the local time formatted yyyyMMddHHmmss, so reports
                    // shared in different seconds get distinct names.
                    await _shareService.ShareHtmlPageAsync(htmlPage, $"PasswordReport-{DateTime.Now:yyyyMMddHHmmss}.html");
                }

                UserDialogs.HideLoading();
            }
            catch (Exception error)
            {
                Track.TrackWarning(error, GetType().Name, nameof(SendReport));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(error.Message);
            }
        }

        public ICommand SelectSourceTypeCommand => _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));

        private void SelectSourceType()
        {
            // No sheet appears when there are no known controllers; the project option is added
            // only when at least one project exists, and the controllers option whenever the sheet
            // is shown.
            if (_ControllersNumber != 0)
            {
                List<ActionSheetOption> actionSheetOptions = new List<ActionSheetOption>();
                var converter = new ReportSourceTypeToNameConverter();
                // Option labels come from ReportSourceTypeToNameConverter, called with no target
                // type, parameter or culture.
                Func<ReportSourceType, string> func = (reportSourceType) => converter.Convert(reportSourceType, null, null, (CultureInfo)null).ToString();
                if (_projectsNumber > 0)
                {
                    actionSheetOptions.Add(new ActionSheetOption(func(ReportSourceType.FromProject), OnFromProjectSelected));
                }

                actionSheetOptions.Add(new ActionSheetOption(func(ReportSourceType.FromControllers), OnFromControllersSelected));

                ActionSheetConfig actionSheetConfig = new ActionSheetConfig
                {
                    Options = actionSheetOptions,
                };

                UserDialogs.ActionSheet(actionSheetConfig);
            }
        }

        /// <summary>
        /// Switches to project source and opens the project picker only when no project is chosen
        /// yet, then raises the three derived properties, which the ReportSourceType setter does
        /// not raise.
        /// </summary>
        private async void OnFromProjectSelected()
        {
            ReportSourceType = ReportSourceType.FromProject;
            if (PasswordReport.Project == null)
            {
                await SelectProjectAsync();
            }

            await RaisePropertyChanged(nameof(SelectFromSource));
            await RaisePropertyChanged(nameof(SelectionText));
            await RaisePropertyChanged(nameof(CanSend));
        }

        private async void OnFromControllersSelected()
        {
            ReportSourceType = ReportSourceType.FromControllers;
            // The picker opens only when the id list is null; an empty list kept from an earlier
            // selection does not reopen it.
            if (PasswordReport.ListOfControllerIds == null)
            {
                await SelectControllersAsync();
            }

            await RaisePropertyChanged(nameof(SelectFromSource));
            await RaisePropertyChanged(nameof(SelectionText));
            await RaisePropertyChanged(nameof(CanSend));
        }

        public ICommand SelectControllersCommand => _selectControllersCommand ?? (_selectControllersCommand = new Command(async () => await SelectControllersAsync()));

        private async Task SelectControllersAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);
                // When no selection exists yet, every cached controller is preselected; an
                // existing selection is copied with ToList so the picker edits a separate list.
                List<Guid> selectedControllersId = PasswordReport.ListOfControllerIds;

                _controllers = _controllers ?? await _knownControllersDataStore.LoadAllAsync();

                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(false)
                {
                    OnOk = OnOkSelectDevice,
                    Controllers = _controllers,
                    SelectedControllers = (selectedControllersId?.ToList() ?? _controllers.Select(d => d.Id).ToList())
                };

                UserDialogs.HideLoading();

                // The selection screen gets its parameter through MemoryCache keyed by its class
                // name; ShowViewModel is called without an argument.
                MemoryCache[nameof(SelectControllerViewModel)] = _selectDeviceViewModelParameter;
                await ShowViewModel<SelectControllerViewModel>();
            }
            catch (Exception error)
            {
                Track.TrackWarning(error, GetType().Name, nameof(SelectControllersAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(error.Message);
            }
        }

        private void OnOkSelectDevice()
        {
            // Takes the picker's id list as the new selection and rebuilds ListOfControllers from
            // the controllers that parameter carried, keeping those whose Id is in the list.
            List<Guid> selectedDevices = _selectDeviceViewModelParameter.SelectedControllers;
            PasswordReport passwordReport = PasswordReport;
            passwordReport.ListOfControllerIds = selectedDevices;
            passwordReport.ListOfControllers = _selectDeviceViewModelParameter.Controllers.Where(d => selectedDevices.Contains(d.Id)).ToList();
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        public ICommand SelectProjectCommand => _selectProjectCommand ?? (_selectProjectCommand = new Command(async () => await SelectProjectAsync()));

        private async Task SelectProjectAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                _projects = _projects ?? await _projectDataStore.LoadAllAsync();
                PasswordReport passwordReport = PasswordReport;
                // On first use the report defaults to the first loaded project; with no projects
                // the index throws, and the catch below shows the error.
                if (passwordReport.Project == null)
                {
                    passwordReport.Project = _projects[0];
                }

                // Single selection, preselecting the id of the report's current project.
                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = new List<Int32> { passwordReport.Project.Id}
                };
                UserDialogs.HideLoading();

                MemoryCache[nameof(SelectProjectViewModel)] = _selectProjectViewModelParameter;
                await ShowViewModel<SelectProjectViewModel>();
            }
            catch (Exception error)
            {
                Track.TrackWarning(error, GetType().Name, nameof(SelectProjectAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(error.Message);
            }
        }

        private void OnOkSelectProject()
        {
            PasswordReport passwordReport = PasswordReport;
            List<Int32> selectedProjectsIds = _selectProjectViewModelParameter.SelectedProjects;
            // An empty selection clears the project, so CanSend turns false for project source; a
            // different id replaces the project with the matching cached one; the same id leaves
            // it unchanged. First throws if the id is not in _projects.
            if (selectedProjectsIds.Count == 0)
            {
                passwordReport.Project = null;
            }
            else if (passwordReport.Project == null || passwordReport.Project.Id != selectedProjectsIds[0])
            {
                passwordReport.Project = _projects.First(x => x.Id == selectedProjectsIds[0]);
            }
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// Each Parameter creates its own empty PasswordReport; the getter-only property keeps that
        /// instance for the parameter's lifetime.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                PasswordReport = new PasswordReport();
            }

            public PasswordReport PasswordReport { get; }
        }
    }
}
