/*
 * Lets the user assemble a commissioning report and share it as an HTML file. Every editable
 * property reads and writes the CommissioningReport held by the navigation Parameter, so that
 * report object is the state the page edits. The user picks a source (controllers, one project, or
 * commissionings) from an action sheet. Each choice opens a picker view model whose OnOk callback
 * copies the chosen ids back into the report and fills its controller and commissioning lists.
 * Stored controllers, projects and commissionings are loaded once and cached in fields. Sending
 * builds the HTML page from the report and hands it to the share service.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class CommissioningsReportViewModel : ConnectionBaseViewModel
    {
        #region Fields
        private readonly IProjectDataStore _projectDataStore;
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownControllersDataStore _deviceDataStore;
        private readonly IShareService _shareService;

        /// <summary>
        /// Upper limits, in characters, applied by the Name and Description setters after the text
        /// is reduced to ASCII-supported characters.
        /// </summary>
        private const int MaxNameSize = 64;
        private const int MaxDescriptionSize = 256;

        /// <summary>
        /// Lists loaded from the stores when the matching picker is first used, then reused.
        /// SelectionText compares selection counts against them to decide when to show the All
        /// text.
        /// </summary>
        private List<ControllerInfo> _Controllers;
        private List<Models.App.Commissioning> _commissionings;
        private List<Project> _projects;

        /// <summary>
        /// Parameter objects last handed to each picker, kept so the OnOk callbacks can read back
        /// the selection made there.
        /// </summary>
        private SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        private SelectCommissioningsViewModel.Parameter _selectComissioningsViewModelParameter;

        private ICommand _selectFromSourceCommand;
        private ICommand _sendReportCommand;
        private ICommand _selectSourceTypeCommand;
        private ICommand _selectCommissioningsCommand;
        private ICommand _selectControllersCommand;
        private ICommand _selectProjectCommand;

        #endregion
        public CommissioningsReportViewModel(IProjectDataStore projectDataStore, IKnownControllersDataStore deviceDataStore, ICommissioningDataStore commissioningDataStore, IShareService shareService)
        {
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _commissioningDataStore = commissioningDataStore;
            _shareService = shareService;

            Title = AppResources.ReportCommissionings;
        }

        /// <summary>
        /// Setting cleans the text to ASCII-supported characters and cuts it to 64 characters, so a
        /// 70-character entry keeps its first 64. Notifications fire only when the stored name
        /// changes, and IsNameValid is raised too because it is computed from Name.
        /// </summary>
        public string Name
        {
            get { return CommissioningReport.Name; }
            set
            {
                string newName = Utils.Utils.GetOnlyAsciiSupportedString(value);
                if (newName.Length > MaxNameSize)
                {
                    newName = newName.Substring(0, MaxNameSize);
                }
                if (newName != CommissioningReport.Name)
                {
                    CommissioningReport.Name = newName;
                    RaisePropertyChanged(nameof(Name));
                    RaisePropertyChanged(nameof(IsNameValid));
                }
            }
        }

        /// <summary>
        /// A name of only whitespace counts as invalid, which also hides the OK button through
        /// IsOkButtonShown.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrWhiteSpace(Name);

        /// <summary>
        /// Cleaned the same way as Name, but capped at 256 characters.
        /// </summary>
        public string Description
        {
            get { return CommissioningReport.Description; }
            set
            {
                string newDescription = Utils.Utils.GetOnlyAsciiSupportedString(value);
                if (newDescription.Length > MaxDescriptionSize)
                {
                    newDescription = newDescription.Substring(0, MaxDescriptionSize);
                }
                if (newDescription != CommissioningReport.Description)
                {
                    CommissioningReport.Description = newDescription;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        /// <summary>
        /// Assigning the same value again raises nothing. Callers that switch source raise
        /// SelectFromSource, SelectionText and CanSend themselves, because this setter raises only
        /// ReportSourceType.
        /// </summary>
        public CommissioningsReportSourceType ReportSourceType
        {
            get { return CommissioningReport.CommissioningsReportSourceType; }
            set
            {
                if (CommissioningReport.CommissioningsReportSourceType != value)
                {
                    CommissioningReport.CommissioningsReportSourceType = value;
                    RaisePropertyChanged(nameof(ReportSourceType));
                }
            }
        }

        /// <summary>
        /// Unlike the text setters, these flag setters raise a notification on every assignment,
        /// even when the value does not change.
        /// </summary>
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

        public bool IsOkButtonShown => IsNameValid;

        /// <summary>
        /// Label for the source row; a source type outside the three cases yields an empty string.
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
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// A missing or empty id list shows 0, and a list as long as the cached full list shows the
        /// All text; otherwise the count is shown, so 3 of 5 controllers shows 3. For a project
        /// source it shows the project name, or empty text when no project is chosen.
        /// </summary>
        public string SelectionText
        {
            get
            {
                if (ReportSourceType == CommissioningsReportSourceType.FromControllers)
                {
                    var controllerIds = CommissioningReport.ListOfControllerIds;
                    if (controllerIds == null
                        || controllerIds.Count == 0)
                    {
                        return 0.ToString();
                    }
                    if (controllerIds.Count == _Controllers.Count)
                    {
                        return AppResources.All;
                    }
                    return controllerIds.Count.ToString();
                }

                if (ReportSourceType == CommissioningsReportSourceType.FromCommissionings)
                {
                    var selectCommissioningIds = CommissioningReport.ListOfCommissioningIds;
                    if (selectCommissioningIds == null
                        || selectCommissioningIds.Count == 0)
                    {
                        return 0.ToString();
                    }
                    if (selectCommissioningIds.Count == _commissionings.Count)
                    {
                        return AppResources.All;
                    }
                    return selectCommissioningIds.Count.ToString();
                }

                if (ReportSourceType == CommissioningsReportSourceType.FromProject)
                {
                    var project = CommissioningReport.Project;
                    return project?.Name ?? string.Empty;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The page must be opened with a CommissioningsReportViewModel.Parameter, or this cast
        /// throws InvalidCastException; every report property is routed through here.
        /// </summary>
        public CommissioningReport CommissioningReport => ((Parameter)ClassParameter).CommissioningReport;
        /// <summary>
        /// Navigation parameter that carries a new, empty report each time the page is opened.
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

        /// <summary>
        /// Number of stored controllers, read in Loaded. SelectSourceType does nothing while it is
        /// 0, which includes the time before the count has arrived.
        /// </summary>
        private int _ControllersNumber;

        /// <summary>
        /// Declared async void, so the caller continues before the count is stored.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            _ControllersNumber = await _deviceDataStore.CountAllAsync();
        }

        public ICommand OkCommand => new Command(async () => await Close());

        /// <summary>
        /// With a null id list, Count is null and the lifted comparison null &gt; 0 is false, so
        /// the send stays disabled. A project source needs only a chosen project.
        /// </summary>
        public bool CanSend
        {
            get
            {
                switch (ReportSourceType)
                {
                    case CommissioningsReportSourceType.FromControllers:
                        return CommissioningReport.ListOfControllerIds?.Count > 0;
                    case CommissioningsReportSourceType.FromProject:
                        return CommissioningReport.Project != null;
                    case CommissioningsReportSourceType.FromCommissionings:
                        return CommissioningReport.ListOfCommissioningIds?.Count > 0;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand SelectFromSourceCommand => _selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () => await Select()));

        /// <summary>
        /// Opens the picker that matches the current source; any other source value does nothing.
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
            }
        }

        public ICommand SendReportCommand => _sendReportCommand ?? (_sendReportCommand = new Command(SendReportAsync));

        /// <summary>
        /// Declared async void because it is bound straight to the Command. Any failure is logged,
        /// the loading overlay is hidden, and the message appears in an error dialog.
        /// </summary>
        private async void SendReportAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                // For a project source whose Controllers list is null, the controllers are loaded
                // through the project store before the HTML is built from the report.
                var project = CommissioningReport.Project;
                if (project?.Controllers == null
                    && CommissioningReport.CommissioningsReportSourceType == CommissioningsReportSourceType.FromProject)
                {
                    await _projectDataStore.LoadControllersAsync(project);
                }

                // An empty page is not shared. The file name carries the local time to the second,
                // as fourteen digits in yyyyMMddHHmmss form.
                string htmlcontent = ReportUtilities.GetHtmlPage(CommissioningReport);
                if (!string.IsNullOrEmpty(htmlcontent))
                {
                    await _shareService.ShareHtmlPageAsync(htmlcontent, $"CommissioningReport-{DateTime.Now:yyyyMMddHHmmss}.html");
                }

                UserDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SendReportAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        public ICommand SelectSourceTypeCommand => _selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));

        /// <summary>
        /// Shows an action sheet with one entry per source type, labelled through the converter;
        /// each entry switches the source and may open its picker.
        /// </summary>
        private void SelectSourceType()
        {
            // With a controller count of 0, the sheet is not shown.
            if (_ControllersNumber == 0)
            {
                return;
            }

            var itemSource = new List<ActionSheetOption>();

            var converter = new CommissioningReportSourceTypeToNameConverter();
            itemSource.Add(new ActionSheetOption(converter.Convert(CommissioningsReportSourceType.FromControllers, null, null, null).ToString(), OnFromControllersSelected));
            itemSource.Add(new ActionSheetOption(converter.Convert(CommissioningsReportSourceType.FromProject, null, null, null).ToString(), OnFromProjectSelected));
            itemSource.Add(new ActionSheetOption(converter.Convert(CommissioningsReportSourceType.FromCommissionings, null, null, null).ToString(), OnFromCommissioningsSelected));

            var config = new ActionSheetConfig();
            config.Options = itemSource;

            UserDialogs.ActionSheet(config);
        }

        /// <summary>
        /// The picker opens automatically only when this source has no id list yet. Earlier
        /// selections stay in the report, so switching back to a source keeps them. The three
        /// dependent properties are raised afterwards because the ReportSourceType setter raises
        /// only itself.
        /// </summary>
        private async void OnFromCommissioningsSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromCommissionings;
            if (CommissioningReport.ListOfCommissioningIds == null)
            {
                await SelectCommissioningsAsync();
            }
            await this.RaisePropertyChanged(nameof(SelectFromSource));
            await this.RaisePropertyChanged(nameof(SelectionText));
            await this.RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// Same flow for a project source, where a null Project triggers the project picker.
        /// </summary>
        private async void OnFromProjectSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromProject;
            if (CommissioningReport.Project == null)
            {
                await SelectProjectAsync();
            }
            await this.RaisePropertyChanged(nameof(SelectFromSource));
            await this.RaisePropertyChanged(nameof(SelectionText));
            await this.RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// Same flow for a controller source, keyed on a null controller id list.
        /// </summary>
        private async void OnFromControllersSelected()
        {
            ReportSourceType = CommissioningsReportSourceType.FromControllers;
            if (CommissioningReport.ListOfControllerIds == null)
            {
                await SelectControllersAsync();
            }
            await this.RaisePropertyChanged(nameof(SelectFromSource));
            await this.RaisePropertyChanged(nameof(SelectionText));
            await this.RaisePropertyChanged(nameof(CanSend));
        }

        public ICommand SelectCommissioningsCommand => _selectCommissioningsCommand ?? (_selectCommissioningsCommand = new Command(async () => await SelectCommissioningsAsync()));

        /// <summary>
        /// Loads all commissionings on first use. When the report has no selection yet, every
        /// commissioning id is preselected. The picker gets a copy of an existing id list, so its
        /// edits reach the report only through OnOkSelectCommissionings. The loading overlay is
        /// hidden before navigation.
        /// </summary>
        private async Task SelectCommissioningsAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                _commissionings = _commissionings ?? await _commissioningDataStore.LoadAllAsync();

                _selectComissioningsViewModelParameter = new SelectCommissioningsViewModel.Parameter(false)
                {
                    Commissionings = _commissionings,
                    SelectedCommissionings = CommissioningReport.ListOfCommissioningIds?.ToList() ?? _commissionings.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectCommissionings
                };

                UserDialogs.HideLoading();
                await ShowViewModel<SelectCommissioningsViewModel>(_selectComissioningsViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SelectCommissioningsAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Stores the chosen ids, then fills the report with the matching commissionings and the
        /// ControllerInfo of each one. A controller therefore appears once per selected
        /// commissioning that refers to it.
        /// </summary>
        private void OnOkSelectCommissionings()
        {
            var allcommissionings = _selectComissioningsViewModelParameter.Commissionings;
            var selectedCommissionings = _selectComissioningsViewModelParameter.SelectedCommissionings;

            CommissioningReport.ListOfCommissioningIds = selectedCommissionings;

            CommissioningReport.ListOfCommissionings = allcommissionings.Where(c => selectedCommissionings.Contains(c.Id)).ToList();
            CommissioningReport.ListOfControllers = allcommissionings.Where(c => selectedCommissionings.Contains(c.Id)).Select(commissioning => commissioning.ControllerInfo).ToList();

            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(CanSend));
        }

        public ICommand SelectControllersCommand => _selectControllersCommand ?? (_selectControllersCommand = new Command(async () => await SelectControllersAsync()));

        /// <summary>
        /// Same pattern as SelectCommissioningsAsync, applied to controllers: a cached list, all
        /// ids preselected when nothing is chosen yet, and OnOkSelectDevice as the callback.
        /// </summary>
        private async Task SelectControllersAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                _Controllers = _Controllers ?? await _deviceDataStore.LoadAllAsync();

                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(false)
                {
                    Controllers = _Controllers,
                    SelectedControllers = CommissioningReport.ListOfControllerIds?.ToList() ?? _Controllers.Select(d => d.Id).ToList(),
                    OnOk = OnOkSelectDevice
                };

                UserDialogs.HideLoading();
                await ShowViewModel<SelectControllerViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SelectControllersAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Stores the chosen ids and controllers, then reloads the report's commissionings through
        /// a filter on those controller ids. Picking controllers therefore also decides which
        /// commissionings the report holds.
        /// </summary>
        private async void OnOkSelectDevice()
        {
            var selectedControllers = _selectDeviceViewModelParameter.SelectedControllers;

            CommissioningReport.ListOfControllerIds = selectedControllers;
            CommissioningReport.ListOfControllers = _selectDeviceViewModelParameter.Controllers.Where(d => selectedControllers.Contains(d.Id)).ToList();

            var filter = new Filter() { ControllerIds = selectedControllers };
            CommissioningReport.ListOfCommissionings = await LoadDeviceCommissioningsAsync(filter);

            await this.RaisePropertyChanged(nameof(SelectionText));
            await this.RaisePropertyChanged(nameof(CanSend));
        }

        /// <summary>
        /// On failure the error is logged and shown, and an empty list is returned, so callers get
        /// a list rather than an exception.
        /// </summary>
        private async Task<List<Models.App.Commissioning>> LoadDeviceCommissioningsAsync(Filter filter)
        {
            try
            {
                return await _commissioningDataStore.LoadFilteredCommissioningsAsync(filter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(LoadDeviceCommissioningsAsync));
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
                return new List<Models.App.Commissioning>();
            }
        }

        public ICommand SelectProjectCommand => _selectProjectCommand ?? (_selectProjectCommand = new Command(async () => await SelectProjectAsync()));

        /// <summary>
        /// Projects are loaded once. If the report has no project yet, the first loaded project
        /// becomes its default before the picker opens, so with at least one project the picker
        /// starts with one id selected. The picker is single-select and receives a list of zero or
        /// one id.
        /// </summary>
        private async Task SelectProjectAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                _projects = _projects ?? await _projectDataStore.LoadAllAsync();

                if (CommissioningReport.Project == null)
                {
                    CommissioningReport.Project = _projects.FirstOrDefault();
                }
                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    AllowMultipleSelection = false,
                    SelectedProjects = CommissioningReport.Project == null ? new List<int>() : new List<int> { CommissioningReport.Project.Id }
                };

                UserDialogs.HideLoading();
                await ShowViewModel<SelectProjectViewModel>(_selectProjectViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, nameof(SelectProjectAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// An empty selection clears the project. A different id replaces it with the matching
        /// cached project, which must be in _projects because First throws otherwise.
        /// Commissionings are then reloaded, filtered by the selected project ids, even when the
        /// project did not change.
        /// </summary>
        private async void OnOkSelectProject()
        {
            var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;

            if (selectedProjects.Count == 0)
            {
                CommissioningReport.Project = null;
            }
            else if (CommissioningReport.Project?.Id != selectedProjects[0])
            {
                CommissioningReport.Project = _projects.First(x => x.Id == selectedProjects[0]);
            }
            var filter = new Filter() { ProjectIds = selectedProjects };
            CommissioningReport.ListOfCommissionings = await LoadDeviceCommissioningsAsync(filter);

            await this.RaisePropertyChanged(nameof(SelectionText));
            await this.RaisePropertyChanged(nameof(CanSend));
        }
    }
}
