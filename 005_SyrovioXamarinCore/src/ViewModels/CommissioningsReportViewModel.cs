/*
 * Backs the screen where a commissioning report is configured and shared. Text and option
 * properties read and write straight through to the CommissioningReport held in the navigation
 * parameter, so that object is the only report state. The source type picks which child selection
 * screen opens. Each child gets a parameter object with an OnOk callback, which copies the chosen
 * ids back into the report and fills the matching object lists. Sending renders the report to HTML
 * through ReportUtilities and hands it to the share service. Loaded must finish counting
 * controllers before the source-type action sheet appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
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
    public class CommissioningsReportViewModel : ConnectionBaseViewModel
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IProjectDataStore _projectDataStore;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownControllersDataStore _deviceDataStore;
        private readonly IShareService _shareService;
        /// <summary>
        /// Names are cut to this many characters after non-ASCII characters are stripped.
        /// </summary>
        private const int MaxNameSize = 64;
        /// <summary>
        /// Same cut for descriptions, applied in the Description setter.
        /// </summary>
        private const int MaxDescriptionSize = 256;
        /// <summary>
        /// This field and the two below are caches filled on the first selection of that kind and
        /// reused for every later selection on this instance; they are never reloaded.
        /// </summary>
        private List<ControllerInfo> _Controllers;
        private List<Commissioning> _commissionings;
        private List<Project> _projects;
        /// <summary>
        /// Each child parameter is stored so its OnOk callback can read what the user picked after
        /// the child screen closes.
        /// </summary>
        private SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        private SelectCommissioningsViewModel.Parameter _selectComissioningsViewModelParameter;
        /// <summary>
        /// Set by Loaded; SelectSourceType shows nothing while it is zero, including before the
        /// count has returned.
        /// </summary>
        private int _ControllersNumber;
        /// <summary>
        /// Navigation parameter that owns the report being edited; the CommissioningReport property
        /// casts ClassParameter to this type, so the view model must be shown with one.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                : base(isModal)
            {
                CommissioningReport = new CommissioningReport();
            }

            public CommissioningReport CommissioningReport { get; }
        }

        public CommissioningsReportViewModel(IUserDialogs userDialogs,
                                             IProjectDataStore projectDataStore, 
                                             IKnownControllersDataStore deviceDataStore,
                                             ICommissioningDataStore commissioningDataStore,
                                             IShareService shareService)
        {
            _userDialogs = userDialogs;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _commissioningDataStore = commissioningDataStore;
            _shareService = shareService;
            Title = AppResources.ReportCommissionings;
        }

        /// <summary>
        /// The setter first strips unsupported characters and then truncates, so a 70-character
        /// ASCII input keeps its first 64. It raises notifications only when the cleaned value
        /// differs from the stored one, and also refreshes IsNameValid.
        /// </summary>
        public string Name
        {
            get{return CommissioningReport.Name; }
            set 
            {
                var name = value.GetOnlyAsciiSuportedString();
                if (name.Length > MaxNameSize)
                    name = name.Substring(0, MaxNameSize);
                if (name != CommissioningReport.Name)
                {
                    CommissioningReport.Name = name;
                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(IsNameValid));
                }
            }
        }

        /// <summary>
        /// A name of spaces only counts as invalid, so the OK button stays hidden for it.
        /// </summary>
        public bool IsNameValid
        {
            get { return !String.IsNullOrWhiteSpace(Name); }
        }
        /// <summary>
        /// Cleaned and cut like Name, but to 256 characters, and no validity flag depends on it.
        /// </summary>
        public string Description
        {
            get { return CommissioningReport.Description; }
            set 
            {
                var description = value.GetOnlyAsciiSuportedString();
                if (description.Length > MaxDescriptionSize)
                    description = description.Substring(0, MaxDescriptionSize);
                if (description != CommissioningReport.Description)
                {
                    CommissioningReport.Description = description;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }
        /// <summary>
        /// Changing this does not refresh SelectFromSource, SelectionText or CanSend here; the
        /// OnFrom...Selected handlers raise those after setting it.
        /// </summary>
        public CommissioningsReportSourceType ReportSourceType 
        { 
            get 
            {
                return CommissioningReport.CommissioningsReportSourceType;
            }
            set
            {
                if(CommissioningReport.CommissioningsReportSourceType != value)
                {
                    CommissioningReport.CommissioningsReportSourceType = value;
                    RaisePropertyChanged(nameof(ReportSourceType));
                }
            }
        }
        public bool IsUserPasswordIncluded 
        {
            get { return CommissioningReport.IsUserPasswordIncluded; }
            set 
            {
                CommissioningReport.IsUserPasswordIncluded = value;
                RaisePropertyChanged(nameof(IsUserPasswordIncluded));
            }
        }
        public bool IsAdminPasswordIncluded
        {
            get { return CommissioningReport.IsAdminPasswordIncluded; }
            set
            {
                CommissioningReport.IsAdminPasswordIncluded = value;
                RaisePropertyChanged(nameof(IsAdminPasswordIncluded));
            }
        }
        public bool IsControllerInfoIncluded
        {
            get { return CommissioningReport.IsControllerInfoIncluded; }
            set
            {
                CommissioningReport.IsControllerInfoIncluded = value;
                RaisePropertyChanged(nameof(IsControllerInfoIncluded));
            }
        }
        public bool IsConfigurationParametersIncluded
        {
            get { return CommissioningReport.IsConfigurationParametersIncluded; }
            set
            {
                CommissioningReport.IsConfigurationParametersIncluded = value;
            }
        }
        public bool IsControllerNotificationStatusIncluded
        {
            get { return CommissioningReport.IsControllerNotificationStatusIncluded; }
            set
            {
                CommissioningReport.IsControllerNotificationStatusIncluded = value;
                RaisePropertyChanged(nameof(IsControllerNotificationStatusIncluded));
            }
        }

        /// <summary>
        /// Mirrors IsNameValid, so the OK button depends on the name alone.
        /// </summary>
        public bool IsOkButtonShown 
        {
            get { return IsNameValid; }
        }

        /// <summary>
        /// Label for the selection row, chosen by the current source type; an unrecognised type
        /// gives an empty label.
        /// </summary>
        public string SelectFromSource 
        {
            get 
            {
                switch (ReportSourceType)
                {
                    case CommissioningsReportSourceType.FromControllers:
                        return AppResources.SelectedControllers;
                    case CommissioningsReportSourceType.FromProject:
                        return AppResources.Project;
                    case CommissioningsReportSourceType.FromCommissionings:
                        return AppResources.Commissionings;
                    default:
                        return String.Empty;
                }
            }
        }

        private ICommand _selectFromSourceCommand;
        /// <summary>
        /// Summary of the current selection. For controllers or commissionings it is "0" when
        /// nothing is chosen and the localized "All" when the count equals the cached list. For
        /// example, 3 of 5 cached controllers gives "3", and 5 of 5 gives "All". For a project it
        /// is the project name.
        /// </summary>
        public string SelectionText 
        {
            get 
            {
                if (ReportSourceType == CommissioningsReportSourceType.FromControllers)
                {
                    var selectedControllers = CommissioningReport.ListOfControllerIds;
                    if (selectedControllers == null || selectedControllers.Count == 0)
                        return 0.ToString();
                    if (selectedControllers.Count == _Controllers.Count)
                        return AppResources.All;
                    return selectedControllers.Count.ToString();
                }
                if (ReportSourceType == CommissioningsReportSourceType.FromCommissionings)
                {
                    var selectedCommissionings = CommissioningReport.ListOfCommissioningIds;
                    if (selectedCommissionings == null || selectedCommissionings.Count == 0)
                        return 0.ToString();
                    if (selectedCommissionings.Count == _commissionings.Count)
                        return AppResources.All;
                    return selectedCommissionings.Count.ToString();
                }
                if (ReportSourceType == CommissioningsReportSourceType.FromProject)
                {
                    return CommissioningReport.Project?.Name ?? String.Empty;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads through to the parameter object, so the caller that passed the parameter sees
        /// every edit made here.
        /// </summary>
        public CommissioningReport CommissioningReport
        {
            get
            {
                return ((CommissioningsReportViewModel.Parameter)ClassParameter).CommissioningReport;
            }
        }

        /// <summary>
        /// async void: the count arrives after Loaded returns.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();

            _ControllersNumber = await _deviceDataStore.CountAllAsync();
        }

        private ICommand _sendReportCommand;
        /// <summary>
        /// Builds a new command on every read, unlike the cached commands below; it just closes the
        /// screen.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return new Command(Close);
            }
        }

        /// <summary>
        /// True only when the active source has a non-empty selection, with a null list treated as
        /// zero. Other sources' selections are ignored, so a project chosen earlier does not enable
        /// sending while the source is commissionings.
        /// </summary>
        public bool CanSend
        {
            get 
            {
                switch (ReportSourceType)
                {
                    case CommissioningsReportSourceType.FromControllers:
                        return (CommissioningReport.ListOfControllerIds?.Count ?? 0) > 0;
                    case CommissioningsReportSourceType.FromProject:
                        return CommissioningReport.Project != null;
                    case CommissioningsReportSourceType.FromCommissionings:
                        return (CommissioningReport.ListOfCommissioningIds?.Count ?? 0) > 0;
                    default:
                        return false;
                }
            }
        }

        public ICommand SelectFromSourceCommand
        {
            get
            {
                return _selectFromSourceCommand ?? 
                    (_selectFromSourceCommand = new Command(async () => await Select()));
            }
        }

        /// <summary>
        /// Opens the selection screen for the active source; an unknown source type does nothing.
        /// </summary>
        private async Task Select()
        {
            switch (ReportSourceType)
            {
                case CommissioningsReportSourceType.FromControllers:
                    await SelectControllersAsync();
                    break;
                case CommissioningsReportSourceType.FromProject:
                    await SelectProjectAsync();
                    break;
                case CommissioningsReportSourceType.FromCommissionings:
                    await SelectCommissioningsAsync();
                    break;
                default:
                    break;
            }
        }

        public ICommand SendReportCommand
        {
            get
            {
                return _sendReportCommand ?? (_sendReportCommand = new Command(SendReportAsync));
            }
        }
        /// <summary>
        /// async void, so every failure must be handled inside. The catch logs a warning, hides the
        /// loading indicator and shows the exception message.
        /// </summary>
        private async void SendReportAsync()
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            try
            {
                // load controllers if not loaded
                var project = CommissioningReport.Project;
                // Only a project-based report needs the project's controllers loaded before
                // rendering; other sources already carry their lists from the selection callbacks.
                if ((project?.Controllers == null) &&
                    (CommissioningReport.CommissioningsReportSourceType == CommissioningsReportSourceType.FromProject))
                {
                    await _projectDataStore.LoadControllersAsync(project);
                }

                // create html page with data from report model
                var htmlPage = ReportUtilities.GetHtmlPage(CommissioningReport);

                // save and open html page
                if (!string.IsNullOrEmpty(htmlPage))
                    await _shareService.ShareHtmlPageAsync(htmlPage, $"CommissioningReport-{DateTime.Now:yyyyMMddHHmmss}.html");

                // The indicator is hidden here rather than in a finally block, so the catch hides
                // it on its own.
                _userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name);
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        private ICommand _selectSourceTypeCommand;
        public ICommand SelectSourceTypeCommand
        {
            get
            {
                return _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));
            }
        }
        /// <summary>
        /// Offers an action sheet only when at least one known controller exists. Commissionings is
        /// the only option built here, and its label comes from the same converter the view uses
        /// for source types.
        /// </summary>
        private void SelectSourceType()
        {
            var hasControllers = _ControllersNumber != 0;
            if (hasControllers)
            {
                var options = new List<ActionSheetOption>();
                var commissioningReportSourceTypeToNameConverter = new CommissioningReportSourceTypeToNameConverter();
                var comissioningOption = new ActionSheetOption(commissioningReportSourceTypeToNameConverter.Convert(CommissioningsReportSourceType.FromCommissionings, null, null, null).ToString(),
                       OnFromCommissioningsSelected);
                options.Add(comissioningOption);
                var config = new ActionSheetConfig
                {
                    Options = options
                };
                _userDialogs.ActionSheet(config);
            }
        }

        /// <summary>
        /// Selecting a source opens its picker at once only if no selection exists yet. The
        /// refreshes below then run after the picker is shown, not after the user confirms; the OK
        /// callback raises SelectionText and CanSend again later.
        /// </summary>
        private async void OnFromCommissioningsSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromCommissionings;
            if (CommissioningReport.ListOfCommissioningIds == null)
            {
                await SelectCommissioningsAsync();
            }
            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// Same pattern as the commissionings handler, keyed on whether a project is already set.
        /// </summary>
        private async void OnFromProjectSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromProject;
            if (CommissioningReport.Project == null)
            {
                await SelectProjectAsync();
            }
            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// Same pattern, keyed on whether the controller id list has ever been set, even as an
        /// empty list.
        /// </summary>
        private async void OnFromControllersSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromControllers;
            if (CommissioningReport.ListOfControllerIds == null)
            {
                await SelectControllersAsync();
            }
            RaisePropertyChanged(nameof(SelectFromSource));
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        private ICommand _selectCommissioningsCommand;
        public ICommand SelectCommissioningsCommand
        {
            get
            {
                return _selectCommissioningsCommand ??
                (_selectCommissioningsCommand = new Command(async () => await SelectCommissioningsAsync()));
            }
        }

        /// <summary>
        /// Shows the loading indicator while the commissionings list is fetched, loading it only on
        /// first use. It then opens the picker in non-modal mode.
        /// </summary>
        private async Task SelectCommissioningsAsync()
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            try
            {
                if(_commissionings == null)
                {
                    _commissionings = await _commissioningDataStore.LoadAllAsync();
                }

                // A copy of the current ids is passed, so the picker can change its list without
                // touching the report until OK. With no earlier selection, every commissioning
                // starts selected.
                _selectComissioningsViewModelParameter = new SelectCommissioningsViewModel.Parameter(false)
                {
                    Commissionings = _commissionings,
                    SelectedCommissionings = CommissioningReport.ListOfCommissioningIds?.ToList() ?? _commissionings.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectCommissionings
                };
                
                _userDialogs.HideLoading();
                ShowViewModel<SelectCommissioningsViewModel>(_selectComissioningsViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name);
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// The report takes the picker's id list itself, not a copy. Controllers are taken from
        /// each selected commissioning's ControllerInfo. Two selected commissionings on one
        /// controller add that controller twice, because no de-duplication is done.
        /// </summary>
        private void OnOkSelectCommissionings()
        {
            var allCommissionings = _selectComissioningsViewModelParameter.Commissionings;
            var selectedCommissionings = _selectComissioningsViewModelParameter.SelectedCommissionings;
            CommissioningReport.ListOfCommissioningIds = selectedCommissionings;
            CommissioningReport.ListOfCommissionings = allCommissionings.Where(c => selectedCommissionings.Contains(c.Id)).ToList();
            CommissioningReport.ListOfControllers = allCommissionings.Where(c => selectedCommissionings.Contains(c.Id))
                .Select(commissioning => commissioning.ControllerInfo).ToList();
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        private ICommand _selectControllersCommand;
        public ICommand SelectControllersCommand
        {
            get
            {
                return _selectControllersCommand ??
                (_selectControllersCommand = new Command(async () => await SelectControllersAsync()));
            }
        }

        /// <summary>
        /// Mirrors SelectCommissioningsAsync for controllers: cached load, all ids preselected when
        /// nothing was chosen before, and the report's list copied into the picker.
        /// </summary>
        private async Task SelectControllersAsync()
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            try
            {
                if (_Controllers == null)
                {
                    _Controllers = await _deviceDataStore.LoadAllAsync();
                }

                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(false)
                {
                    Controllers = _Controllers,
                    SelectedControllers = CommissioningReport.ListOfControllerIds?.ToList() ?? _Controllers.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectDevice
                };
                _userDialogs.HideLoading();
                ShowViewModel<SelectControllerViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name);
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Beyond storing the chosen ids and controllers, it loads every commissioning of those
        /// controllers through the filter. A load failure leaves an empty commissioning list rather
        /// than keeping the previous one.
        /// </summary>
        private async void OnOkSelectDevice()
        {
            var selectedControllers = _selectDeviceViewModelParameter.SelectedControllers;
            CommissioningReport.ListOfControllerIds = selectedControllers;
            CommissioningReport.ListOfControllers = _selectDeviceViewModelParameter.Controllers.Where(d => selectedControllers.Contains(d.Id)).ToList();
            var filter = new Filter { ControllerIds = selectedControllers };
            CommissioningReport.ListOfCommissionings = await LoadDeviceCommissioningsAsync(filter);
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// Errors are logged and shown but not rethrown, and the caller gets an empty list instead.
        /// No loading indicator is shown during this call.
        /// </summary>
        private async Task<List<Commissioning>> LoadDeviceCommissioningsAsync(Filter filter)
        {
            try
            {
               return await _commissioningDataStore.LoadFilteredCommissioningsAsync(filter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name);
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
            return new List<Commissioning>();
        }

        private ICommand _selectProjectCommand;
        public ICommand SelectProjectCommand
        {
            get
            {
                return _selectProjectCommand ??
                (_selectProjectCommand = new Command(async () => await SelectProjectAsync()));
            }
        }
        /// <summary>
        /// Loads projects once, then defaults the report to the first project when none is set. The
        /// report therefore holds a project even if the user cancels the picker. With an empty
        /// project list the index throws, and the catch turns that into an error dialog.
        /// </summary>
        private async Task SelectProjectAsync()
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            try
            {
                if (_projects == null)
                {
                    _projects = await _projectDataStore.LoadAllAsync();
                }

                // select the first project or that from CommissioningReport
                if (CommissioningReport.Project == null)
                    CommissioningReport.Project = _projects[0];
                // Single selection only, so the picker's list holds at most the one preselected
                // id.
                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = new List<int> { CommissioningReport.Project.Id }
                };
                _userDialogs.HideLoading();
                ShowViewModel<SelectProjectViewModel>(_selectProjectViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name);
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// An empty selection clears the project. Otherwise only the first id is used, and the
        /// project is replaced only when that id differs from the current one. For example, a
        /// current id of 4 with a selection of [4] keeps the same instance, along with any
        /// controllers already loaded on it.
        /// </summary>
        private async void OnOkSelectProject()
        {
            var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;
            if (selectedProjects.Count == 0)
            {
                CommissioningReport.Project = null;
            }
            else if ((CommissioningReport.Project == null) || (CommissioningReport.Project.Id != selectedProjects[0]))
            {
                // First throws if the chosen id is missing from the cached projects. Nothing
                // catches it in this async void handler.
                CommissioningReport.Project = _projects.First(x => x.Id == selectedProjects[0]);
            }
            // The commissionings are reloaded on every confirmation, even an unchanged or empty
            // selection, using the picked project ids as the filter.
            var filter = new Filter { ProjectIds = selectedProjects };
            CommissioningReport.ListOfCommissionings = await LoadDeviceCommissioningsAsync(filter);
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }
    }
}
