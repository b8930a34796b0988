/*
 * Builds a controller status report from the user's choices and shares it as an HTML page. The
 * report object lives in the navigation parameter, and every bindable property reads and writes it
 * directly. Loaded counts the stored projects, controllers and commissionings, and those counts
 * decide which source options the action sheet offers. Each picker flow loads its list once into a
 * cached field, hands a parameter object to the picker view model through MemoryCache, and then
 * uses that object's OnOk callback to write the selected ids, the matching entities and the
 * filtered commissionings back to the report. SendReportAsync fills in any missing controller data
 * before it renders and shares the page.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ControllerStatusReportViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Carries a new ControllerStatusReport that is created with it. The view model casts
        /// ClassParameter to this type, so navigation to this view model must pass a Parameter
        /// instance.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
                ControllerStatusReport = new ControllerStatusReport();
            }

            public ControllerStatusReport ControllerStatusReport { get; }
        }

        private readonly IUserDialogs _userDialogs;
        private readonly IProjectDataStore _projectDataStore;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownControllersDataStore _deviceDataStore;
        private readonly IShareService _shareService;

        /// <summary>
        /// Applied after non-ASCII filtering and TrimStart, and longer input is truncated rather
        /// than rejected. For example, a 70-character name keeps its first 64 characters and a
        /// 300-character description keeps its first 256.
        /// </summary>
        const int MaxNameSize = 64;
        const int MaxDescriptionSize = 256;
        /// <summary>
        /// These lists are filled on first use by the select methods and are not reloaded
        /// afterwards. SelectionText compares against _controllers to decide when to show "All".
        /// </summary>
        List<ControllerInfo> _controllers;
        List<Commissioning> _commissionings;
        List<Project> _projects;

        public ControllerStatusReportViewModel(IUserDialogs userDialogs,
                                               IProjectDataStore projectDataStore,
                                               IKnownControllersDataStore deviceDataStore,
                                               ICommissioningDataStore commissioningDataStore,
                                               IShareService shareService)
        {
            _userDialogs = userDialogs;
            _shareService = shareService;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _commissioningDataStore = commissioningDataStore;
            Title = AppResources.ReportControllerStatus;
        }       

        public string Name
        {
            get
            {
                return ControllerStatusReport.Name;
            }

            set
            {
                // Only leading whitespace is removed, so a trailing space survives. For example, "
                // Pump " is stored as "Pump ", and IsNameValid then reports false until the
                // trailing space is removed.
                var newValue = Utils.Utils.GetOnlyAsciiSuportedString(value).TrimStart();

                if (newValue.Length > MaxNameSize)
                {
                    newValue = newValue.Substring(0, MaxNameSize);
                }

                if (newValue != ControllerStatusReport.Name)
                {
                    ControllerStatusReport.Name = newValue;
                    RaisePropertyChanged(nameof(Name));
                    // IsNameValid is derived from Name, so it is raised together with Name
                    // whenever the stored value changes.
                    RaisePropertyChanged(nameof(IsNameValid));
                }
            }
        }

        public bool IsNameValid
        {
            get
            {
                // A name is valid when it has at least one non-whitespace character and does not
                // start or end with a space character. "Pump" passes, while "Pump " and an empty
                // or null name fail.
                return !string.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");
            }
        }

        public string Description
        {
            get
            {
                return ControllerStatusReport.Description;
            }

            set
            {
                // Uses the same filter, trim and truncation steps as Name, with the 256-character
                // limit. Description has no validity check.
                string newValue = Utils.Utils.GetOnlyAsciiSuportedString(value).TrimStart();

                if (newValue.Length > MaxDescriptionSize)
                {
                    newValue = newValue.Substring(0, MaxDescriptionSize);
                }

                if (newValue != ControllerStatusReport.Description)
                {
                    ControllerStatusReport.Description = newValue;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        /// <summary>
        /// Raises a change notification only on a real change. Dependent labels such as
        /// SelectFromSource and SelectionText are raised by the callers.
        /// </summary>
        public ControllerStatusReportSourceType ReportSourceType
        {
            get
            {
                return ControllerStatusReport.ControllerStatusReportSourceType;
            }

            set
            {
                if (ControllerStatusReport.ControllerStatusReportSourceType != value)
                {
                    ControllerStatusReport.ControllerStatusReportSourceType = value;
                    RaisePropertyChanged(nameof(ReportSourceType));
                }
            }
        }

        public bool IsUserPasswordIncluded
        {
            get
            {
                return ControllerStatusReport.IsUserPasswordIncluded;
            }
            set
            {
                // Unlike Name, this setter and the flag setters below write through and notify
                // without comparing against the old value first.
                ControllerStatusReport.IsUserPasswordIncluded = value;
                RaisePropertyChanged(nameof(IsUserPasswordIncluded));
            }
        }

        public bool IsAdminPasswordIncluded
        {
            get
            {
                return ControllerStatusReport.IsAdminPasswordIncluded;
            }
            set
            {
                ControllerStatusReport.IsAdminPasswordIncluded = value;
                RaisePropertyChanged(nameof(IsAdminPasswordIncluded));
            }
        }

        public bool IsControllerInfoIncluded
        {
            get
            {
                return ControllerStatusReport.IsControllerInfoIncluded;
            }
            set
            {
                ControllerStatusReport.IsControllerInfoIncluded = value;
                RaisePropertyChanged(nameof(IsControllerInfoIncluded));
            }
        }

        public bool IsConfigurationParametersIncluded
        {
            get
            {
                return ControllerStatusReport.IsConfigurationParametersIncluded;
            }
            set
            {
                ControllerStatusReport.IsConfigurationParametersIncluded = value;
            }
        }

        public bool IsControllerNotificationStatusIncluded
        {
            get
            {
                return ControllerStatusReport.IsControllerNotificationStatusIncluded;
            }
            set
            {
                ControllerStatusReport.IsControllerNotificationStatusIncluded = value;
                RaisePropertyChanged(nameof(IsControllerNotificationStatusIncluded));
            }
        }

        /// <summary>
        /// The Ok button depends only on whether the name is valid. Whether a source has been
        /// chosen is tracked separately by CanSend.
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
                // Picks the label for the current source. Any other enum value gives an empty
                // label.
                if (ReportSourceType.Equals(ControllerStatusReportSourceType.FromControllers))
                {
                    return AppResources.SelectedControllers;
                }
                else if (ReportSourceType.Equals(ControllerStatusReportSourceType.FromProject))
                {
                    return AppResources.Project;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// For the controllers source, returns "0" when no ids are chosen, "All" when the count
        /// equals the cached controller list, and otherwise the count. For example, 5 of 5 gives
        /// "All" and 3 of 5 gives "3". Only the counts are compared, and while _controllers is
        /// still null the count is always shown.
        /// </summary>
        public string SelectionText
        {
            get
            {
                var item = ControllerStatusReport;
                if (ReportSourceType.Equals(ControllerStatusReportSourceType.FromControllers))
                {
                    var Controllers = item.ListOfControllerIds;
                    if (Controllers == null || Controllers.Count == 0)
                    {
                        return 0.ToString();
                    }
                    if (Controllers.Count == _controllers?.Count)
                    {
                        return AppResources.All;
                    }
                    else
                    {
                        return Controllers.Count.ToString();
                    }
                }
                else if (ReportSourceType.Equals(ControllerStatusReportSourceType.FromProject))
                {
                    // For the project source, the label is the chosen project's name, or empty
                    // when no project is set.
                    if (item.Project == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return item.Project.Name;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// There is no setter, so this is the same report object held by the Parameter. All edits
        /// made here are visible to whoever created that Parameter.
        /// </summary>
        public ControllerStatusReport ControllerStatusReport
        {
            get
            {
                return ((Parameter)ClassParameter).ControllerStatusReport;
            }
        }

        /// <summary>
        /// These counts are zero until Loaded has awaited all three counts. Before then,
        /// SelectSourceType does not open the action sheet.
        /// </summary>
        private int _projectsNumber;
        private int _ControllersNumber;
        private int _commissioningsNumber;

        /// <summary>
        /// Runs the three counts one after another. When there are no projects, the source is
        /// forced to FromControllers, because the project option is never offered in that case.
        /// </summary>
        public async override void Loaded()
        {
            base.Loaded();

            _projectsNumber = await _projectDataStore.CountAllAsync();
            _ControllersNumber = await _deviceDataStore.CountAllAsync();
            _commissioningsNumber = await _commissioningDataStore.CountAllAsync();

            if (_projectsNumber == 0)
            {
                ControllerStatusReport.ControllerStatusReportSourceType = ControllerStatusReportSourceType.FromControllers;
                RaisePropertyChanged(nameof(ReportSourceType));
                RaisePropertyChanged(nameof(SelectFromSource));
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // A new Command is created on each read, unlike the cached commands below.
                return new Command(Close);
            }
        }

        public bool CanSend
        {
            get
            {
                // A report can be sent only when its source has data. FromProject needs a chosen
                // project, and FromControllers needs at least one controller id. A null id list
                // makes the comparison false, and any other source type also gives false.
                switch (ReportSourceType)
                {
                    case ControllerStatusReportSourceType.FromProject:
                        {
                            return ControllerStatusReport.Project != null;
                        }

                    case ControllerStatusReportSourceType.FromControllers:
                        {
                            return ControllerStatusReport.ListOfControllerIds?.Count > 0;
                        }
                }

                return false;
            }
        }

        ICommand _selectFromSourceCommand;
        public ICommand SelectFromSourceCommand
        {
            get
            {
                // Each command is created on first access and cached, so bindings always receive
                // the same instance.
                return _selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () => await Select()));
            }
        }

        async Task Select()
        {
            // Opens the picker that matches the current source. Any other source type does
            // nothing.
            if (ReportSourceType.Equals(ControllerStatusReportSourceType.FromControllers))
            {
                await SelectControllersAsync();
            }
            else if (ReportSourceType.Equals(ControllerStatusReportSourceType.FromProject))
            {
                await SelectProjectAsync();
            }
        }

        ICommand _sendReportCommand;
        public ICommand SendReportCommand
        {
            get
            {
                return _sendReportCommand ?? (_sendReportCommand = new Command(SendReportAsync));
            }
        }

        /// <summary>
        /// Loads any data the HTML renderer may need before calling it, then shares the result.
        /// When rendering returns empty content, nothing is shared but the loading dialog is still
        /// hidden. Any exception is logged, the loading dialog is hidden, and the message is shown
        /// to the user.
        /// </summary>
        async void SendReportAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                var commissioningReport = ControllerStatusReport;
                // With the project source, Project must be non-null at this point. The project's
                // controllers are loaded only when they have not been loaded yet.
                if ((commissioningReport.ControllerStatusReportSourceType == ControllerStatusReportSourceType.FromProject) && (commissioningReport.Project.Controllers == null))
                {
                    await _projectDataStore.LoadControllersAsync(commissioningReport.Project);
                }

                // With the controllers source, entities are rebuilt from the ids only when the ids
                // exist but the entity list is missing. ListOfControllerIds must be non-null here
                // when ListOfControllers is null.
                if ((commissioningReport.ControllerStatusReportSourceType == ControllerStatusReportSourceType.FromControllers) && (commissioningReport.ListOfControllers == null && commissioningReport.ListOfControllerIds.Count > 0))
                {
                    await UpdateControllersFromIds(commissioningReport);
                }


                string fileContent = ReportUtilities.GetHtmlPage(commissioningReport);
                if (!string.IsNullOrEmpty(fileContent))
                {
                    // The file name carries the local time to the second in the yyyyMMddHHmmss
                    // format.
                    await _shareService.ShareHtmlPageAsync(fileContent, $"ControllerStatusReport-{DateTime.Now:yyyyMMddHHmmss}.html");
                }

                _userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "ControllerStatusReportViewModel", "SendReportAsync");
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
            // The sheet opens only when there are known controllers. The project option is added
            // only when projects exist, and the controllers option is always added.
            if (_ControllersNumber != 0)
            {
                var options = new List<ActionSheetOption>();

                if (_projectsNumber > 0)
                {
                    options.Add(CreateActionSheetOption(ControllerStatusReportSourceType.FromProject, OnFromProjectSelected));
                }

                options.Add(CreateActionSheetOption(ControllerStatusReportSourceType.FromControllers, OnFromControllersSelected));

                var config = new ActionSheetConfig
                {
                    Options = options
                };

                _userDialogs.ActionSheet(config);
            }
        }

        /// <summary>
        /// The converter turns the source type into its display text. It is called with null for
        /// the target type, parameter and culture.
        /// </summary>
        static ActionSheetOption CreateActionSheetOption(ControllerStatusReportSourceType ControllerStatusReportSourceType, Action action)
        {
            return new ActionSheetOption(
                new CommissioningReportSourceTypeToNameConverter().Convert(ControllerStatusReportSourceType, null, null, null).ToString(),
                action);
        }

        /// <summary>
        /// Switches to the project source and opens the picker only when no project has been chosen
        /// yet. The actual choice is applied later in OnOkSelectProject, so the labels raised here
        /// reflect the state at the moment SelectProjectAsync returns.
        /// </summary>
        private async void OnFromProjectSelected()
        {
            ReportSourceType = ControllerStatusReportSourceType.FromProject;
            if (ControllerStatusReport.Project == null)
            {
                await SelectProjectAsync();
            }
            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// The picker opens only when the id list is null. An existing empty list, for example
        /// after deselecting everything, does not reopen it.
        /// </summary>
        private async void OnFromControllersSelected()
        {
            ReportSourceType = ControllerStatusReportSourceType.FromControllers;
            if (ControllerStatusReport.ListOfControllerIds == null)
            {
                await SelectControllersAsync();
            }
            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        ICommand _selectCommissioningsCommand;
        public ICommand SelectCommissioningsCommand
        {
            get
            {
                return _selectCommissioningsCommand ?? (_selectCommissioningsCommand = new Command(async () => await SelectCommissioningsAsync()));
            }
        }

        SelectCommissioningsViewModel.Parameter _selectComissioningsViewModelParameter;
        /// <summary>
        /// Stores the parameter both in a field, for the OnOk callback, and in MemoryCache under
        /// the picker view model's name, which is how the picker receives it. The loading dialog is
        /// hidden before navigation starts.
        /// </summary>
        async Task SelectCommissioningsAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                if (_commissionings == null)
                {
                    _commissionings = await _commissioningDataStore.LoadAllAsync();
                }
                // The current ids are copied with ToList, so edits in the picker do not touch the
                // report until OK is pressed. When no ids exist yet, every commissioning starts
                // selected.
                var commissioningIds = ControllerStatusReport.ListOfCommissioningIds;

                _selectComissioningsViewModelParameter = new SelectCommissioningsViewModel.Parameter(isModal: false)
                {
                    Commissionings = _commissionings,
                    SelectedCommissionings = commissioningIds != null ? commissioningIds.ToList() : _commissionings.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectCommissionings
                };

                _userDialogs.HideLoading();
                MemoryCache[nameof(SelectCommissioningsViewModel)] = _selectComissioningsViewModelParameter;

                ShowViewModel<SelectCommissioningsViewModel>();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "ControllerStatusReportViewModel", "SelectCommissioningsAsync");
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Stores the chosen ids and picks the matching entities from the same list the picker was
        /// given. This keeps ids and entities consistent with each other.
        /// </summary>
        void OnOkSelectCommissionings()
        {
            var item = ControllerStatusReport;
            var selectedCommissionings = _selectComissioningsViewModelParameter.SelectedCommissionings;
            item.ListOfCommissioningIds = selectedCommissionings;
            item.ListOfCommissionings = _selectComissioningsViewModelParameter.Commissionings.Where(c => selectedCommissionings.Contains(c.Id)).ToList();

            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        ICommand _selectControllersCommand;
        public ICommand SelectControllersCommand
        {
            get
            {
                return _selectControllersCommand ?? (_selectControllersCommand = new Command(async () => await SelectControllersAsync()));
            }
        }

        SelectControllerViewModel.Parameter _selectControllerViewModelParameter;
        /// <summary>
        /// Follows the same flow as SelectCommissioningsAsync. On first open with no earlier
        /// selection, all controllers start selected.
        /// </summary>
        async Task SelectControllersAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                if (_controllers == null)
                {
                    _controllers = await _deviceDataStore.LoadAllAsync();
                }
                var controllerIds = ControllerStatusReport.ListOfControllerIds;

                _selectControllerViewModelParameter = new SelectControllerViewModel.Parameter(isModal: false)
                {
                    Controllers = _controllers,
                    SelectedControllers = controllerIds != null ? controllerIds.ToList() : _controllers.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectDevice
                };

                _userDialogs.HideLoading();
                MemoryCache[nameof(SelectControllerViewModel)] = _selectControllerViewModelParameter;

                ShowViewModel<SelectControllerViewModel>();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "ControllerStatusReportViewModel", "SelectControllersAsync");
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Choosing controllers clears Project, so the report holds a single source. Commissionings
        /// are then reloaded for the chosen controller ids. A load failure leaves an empty list, as
        /// described in LoadDeviceCommissionings.
        /// </summary>
        async void OnOkSelectDevice()
        {
            var selectedControllers = _selectControllerViewModelParameter.SelectedControllers;

            var item = ControllerStatusReport;
            item.Project = null;
            item.ListOfControllerIds = selectedControllers;
            item.ListOfControllers = _selectControllerViewModelParameter.Controllers.Where(d => selectedControllers.Contains(d.Id)).ToList();

            var filter = new Filter { ControllerIds = item.ListOfControllerIds };

            var commissionings = await LoadDeviceCommissionings(filter);
            item.ListOfCommissionings = commissionings;

            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        ICommand _selectProjectCommand;
        public ICommand SelectProjectCommand
        {
            get
            {
                return _selectProjectCommand ?? (_selectProjectCommand = new Command(async () => await SelectProjectAsync()));
            }
        }

        SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        /// <summary>
        /// When no project is chosen yet, the first loaded project becomes the default. With zero
        /// projects, _projects[0] throws, and the exception is caught and shown. The picker is
        /// limited to a single selection, preselected with the current project's id.
        /// </summary>
        async Task SelectProjectAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);
                if (_projects == null)
                {
                    _projects = await _projectDataStore.LoadAllAsync();
                }
                var item = ControllerStatusReport;
                if (item.Project == null)
                {
                    item.Project = _projects[0];
                }

                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter (isModal: false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = new List<int>() { item.Project.Id},
                };

                _userDialogs.HideLoading();
                MemoryCache[nameof(SelectProjectViewModel)] = _selectProjectViewModelParameter;

                ShowViewModel<SelectProjectViewModel>();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "ControllerStatusReportViewModel", "SelectProjectAsync");
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// An empty selection clears the project. Otherwise the project is replaced only when the
        /// chosen id differs from the current one. First finds the project in _projects, the same
        /// list the picker received.
        /// </summary>
        async void OnOkSelectProject()
        {
            var item = ControllerStatusReport;
            var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;
            if (selectedProjects.Count == 0)
            {
                item.Project = null;
            }
            else if (item.Project == null || item.Project.Id != selectedProjects[0])
            {
                item.Project = _projects.First(x => x.Id == selectedProjects[0]);
            }

            // All selected project ids, possibly none, become the filter for the commissionings
            // stored on the report.
            var filter = new Filter { ProjectIds = selectedProjects };

            var commissionings = await LoadDeviceCommissionings(filter);
            item.ListOfCommissionings = commissionings;

            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// A failure is logged and shown, and an empty list is returned. This lets the OnOk
        /// handlers and the send step continue with no commissionings instead of failing.
        /// </summary>
        async Task<List<Commissioning>> LoadDeviceCommissionings(Filter filter)
        {
            try
            {
                return await _commissioningDataStore.LoadFilteredCommissioningsAsync(filter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, "ControllerStatusReportViewModel", "LoadDeviceCommissionings");
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
                return new List<Commissioning>();
            }
        }

        /// <summary>
        /// Reloads every controller from the store rather than using the _controllers cache. It
        /// keeps only the controllers whose ids are in the report, then replaces the report's
        /// commissionings with those filtered by the same ids.
        /// </summary>
        async Task UpdateControllersFromIds(ControllerStatusReport commissioningReport)
        {
            var filter = new Filter { ControllerIds = commissioningReport.ListOfControllerIds };

            var Controllers = await _deviceDataStore.LoadAllAsync();
            commissioningReport.ListOfControllers = Controllers.Where(d => commissioningReport.ListOfControllerIds.Contains(d.Id)).ToList();

            var Commissionings = await LoadDeviceCommissionings(filter);
            commissioningReport.ListOfCommissionings = Commissionings;
        }        
    }
}
