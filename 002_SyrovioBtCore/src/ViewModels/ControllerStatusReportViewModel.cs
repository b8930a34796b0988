/*
 * Lets the user build a controller status report and share it as an HTML page. The report can name
 * its sections, carry a description and draw on one project or on a set of known controllers. All
 * edits go into the single ControllerStatusReport object held by the view model's Parameter. Each
 * selection method loads its data lazily, puts a picker parameter into MemoryCache under the
 * picker view model's type name and navigates to that picker. The picker's OnOk callback then
 * copies the chosen ids back into the report and loads the matching commissionings.
 * SendReportAsync fills in any controller data still missing, renders the HTML and hands it to the
 * share service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;
using Filter = Syrovio.Bt.Core.Models.App.Filter;
using Project = Syrovio.Bt.Core.Models.App.Project;

namespace Syrovio.Bt.Core.ViewModels
{
	public class ControllerStatusReportViewModel : ConnectionBaseViewModel
	{
		#region Members

		private readonly IProjectDataStore _projectDataStore;
		private readonly ICommissioningDataStore _commissioningDataStore;
		private readonly IKnownControllersDataStore _deviceDataStore;
		private readonly IShareService _shareService;

		/// <summary>
		/// Cached on the first call to the matching selection method and reused afterwards; these
		/// fields are only assigned while still null, so they are never reloaded during this view
		/// model's life.
		/// </summary>
		private List<ControllerInfo> _controllers;
		private List<Models.App.Commissioning> _commissionings;

		/// <summary>
		/// Limits that the Name and Description setters enforce by cutting off the excess rather
		/// than rejecting the input.
		/// </summary>
		private const int MaxNameSize = 64;
		private const int MaxDescriptionSize = 256;

		private List<Models.App.Project> _projects;

		/// <summary>
		/// Kept so the OnOk callbacks can read back the selection that the picker wrote into the
		/// same parameter instance.
		/// </summary>
		private SelectControllerViewModel.Parameter _selectControllerViewModelParameter;
		private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
		private SelectCommissioningsViewModel.Parameter _selectComissioningsViewModelParameter;

		/// <summary>
		/// Filled by Loaded; SelectSourceType uses the project and controller counts to decide
		/// which source options to offer.
		/// </summary>
		private int _projectsNumber;
		private int _ControllersNumber;
		private int _commissioningsNumber;

		#endregion

		public ControllerStatusReportViewModel(
			IProjectDataStore projectDataStore,
			IKnownControllersDataStore deviceDataStore,
			ICommissioningDataStore commissioningDataStore,
			IShareService shareService)
		{
			_shareService = shareService;
			_projectDataStore = projectDataStore;
			_deviceDataStore = deviceDataStore;
			_commissioningDataStore = commissioningDataStore;

			Title = AppResources.ReportControllerStatus;
		}

		#region Bindig properties

		public string Name
		{
			get => ControllerStatusReport.Name;
			set
			{
				// Only leading whitespace is trimmed, so a trailing space typed mid-edit survives.
				// For example, " Pump 1 " becomes "Pump 1 ", which IsNameValid then rejects until
				// the space is removed or followed by more text.
				var newValue = Utils.Utils.GetOnlyAsciiSupportedString(value).TrimStart();

				// Input of 70 characters keeps its first 64; the check runs after ASCII filtering
				// and trimming, so the limit applies to the stored form.
				if (newValue.Length > MaxNameSize)
				{
					newValue = newValue.Substring(0, MaxNameSize);
				}

				// IsNameValid is raised together with Name because it is computed from Name and
				// has no backing field of its own.
				if (newValue != ControllerStatusReport.Name)
				{
					ControllerStatusReport.Name = newValue;

					RaisePropertyChanged(() => Name);
					RaisePropertyChanged(() => IsNameValid);
				}
			}
		}

		/// <summary>
		/// Rejects null, empty and whitespace-only names, and any name with a leading or trailing
		/// space.
		/// </summary>
		public bool IsNameValid => !string.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");

		public string Description
		{
			get => ControllerStatusReport.Description;
			set
			{
				// Same ASCII filtering, leading trim and truncation as Name, but with the
				// 256-character limit and no validity flag.
				var newValue = Utils.Utils.GetOnlyAsciiSupportedString(value).TrimStart();

				if (newValue.Length > MaxDescriptionSize)
				{
					newValue = newValue.Substring(0, MaxDescriptionSize);
				}

				if (newValue != ControllerStatusReport.Description)
				{
					ControllerStatusReport.Description = newValue;
					RaisePropertyChanged(() => Description);
				}
			}
		}

		/// <summary>
		/// Only ReportSourceType is notified here; the callers OnFromProjectSelected and
		/// OnFromControllersSelected raise the dependent SelectFromSource, SelectionText and
		/// CanSend themselves.
		/// </summary>
		public ControllerStatusReportSourceType ReportSourceType
		{
			get => ControllerStatusReport.ControllerStatusReportSourceType;
			set
			{
				if (ControllerStatusReport.ControllerStatusReportSourceType != value)
				{
					ControllerStatusReport.ControllerStatusReportSourceType = value;
					RaisePropertyChanged(() => ReportSourceType);
				}
			}
		}

		/// <summary>
		/// This setter and the next ones raise PropertyChanged on every assignment, even when the
		/// value is unchanged.
		/// </summary>
		public bool IsUserPasswordIncluded
		{
			get => ControllerStatusReport.IsUserPasswordIncluded;
			set
			{
				ControllerStatusReport.IsUserPasswordIncluded = value;
				RaisePropertyChanged(() => IsUserPasswordIncluded);
			}
		}

		public bool IsAdminPasswordIncluded
		{
			get => ControllerStatusReport.IsAdminPasswordIncluded;
			set
			{
				ControllerStatusReport.IsAdminPasswordIncluded = value;
				RaisePropertyChanged(() => IsAdminPasswordIncluded);
			}
		}

		public bool IsControllerInfoIncluded
		{
			get => ControllerStatusReport.IsControllerInfoIncluded;
			set
			{
				ControllerStatusReport.IsControllerInfoIncluded = value;
				RaisePropertyChanged(() => IsControllerInfoIncluded);
			}
		}

		/// <summary>
		/// Writes straight through to the report without raising PropertyChanged.
		/// </summary>
		public bool IsConfigurationParametersIncluded
		{
			get => ControllerStatusReport.IsConfigurationParametersIncluded;
			set
			{
				ControllerStatusReport.IsConfigurationParametersIncluded = value;
			}
		}

		public bool IsControllerNotificationStatusIncluded
        {
			get => ControllerStatusReport.IsControllerNotificationStatusIncluded;
			set
			{
				ControllerStatusReport.IsControllerNotificationStatusIncluded = value;
				RaisePropertyChanged(() => IsControllerNotificationStatusIncluded);
			}
		}

		/// <summary>
		/// Tracks IsNameValid exactly; it is not raised separately, so it changes only when its
		/// getter is read again.
		/// </summary>
		public bool IsOkButtonShown => IsNameValid;

		/// <summary>
		/// Label for the source picker row; any source type other than the two handled gives an
		/// empty string.
		/// </summary>
		public string SelectFromSource
		{
			get
			{
				switch (ReportSourceType)
				{
					case ControllerStatusReportSourceType.FromProject:
						return AppResources.Project;
					case ControllerStatusReportSourceType.FromControllers:
						return AppResources.SelectedControllers;
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// In project mode this shows the project name, or empty when none is chosen. In controller
		/// mode a null or empty id list shows "0". When the count equals the size of the cached
		/// controller list it shows the All text, otherwise the count. So 3 of 5 shows "3" and 5 of
		/// 5 shows All. While _controllers is still null the comparison is false and the plain
		/// count is shown.
		/// </summary>
		public string SelectionText
		{
			get
			{
				var commissioningsReport = ControllerStatusReport;

				switch (ReportSourceType)
				{
					case ControllerStatusReportSourceType.FromProject:
						return commissioningsReport.Project == null
							? string.Empty
							: commissioningsReport.Project.Name;
					case ControllerStatusReportSourceType.FromControllers:
						var selectedControllerIds = commissioningsReport.ListOfControllerIds;

						if (selectedControllerIds == null ||
							selectedControllerIds.Count == 0)
						{
							return 0.ToString();
						}

						if (selectedControllerIds.Count == _controllers?.Count)
						{
							return AppResources.All;
						}

						return selectedControllerIds.Count.ToString();
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Every binding property reads and writes through this, so ClassParameter must be this
		/// class's Parameter before any binding is evaluated.
		/// </summary>
		public ControllerStatusReport ControllerStatusReport => ((Parameter)ClassParameter).ControllerStatusReport;

		#endregion

		#region Event overrides

		/// <summary>
		/// Runs as async void, so the three counts arrive after the view has already bound. With no
		/// projects stored, the report is forced to controller mode and the two dependent labels
		/// are re-raised.
		/// </summary>
		public override async void Loaded()
		{
			base.Loaded();

			_projectsNumber = await _projectDataStore.CountAllAsync();
			_ControllersNumber = await _deviceDataStore.CountAllAsync();
			_commissioningsNumber = await _commissioningDataStore.CountAllAsync();

            if (_projectsNumber == 0)
            {
				ControllerStatusReport.ControllerStatusReportSourceType = ControllerStatusReportSourceType.FromControllers;

				await RaisePropertyChanged(() => ReportSourceType);
                await RaisePropertyChanged(() => SelectFromSource);
            }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Unlike the commands below, this builds a new Command on every read instead of caching
		/// one.
		/// </summary>
		public ICommand OkCommand => new Command(async () => await Close());

		/// <summary>
		/// Project mode needs a chosen project, and controller mode needs at least one controller
		/// id. A null id list makes the lifted comparison null?&gt;0 evaluate to false.
		/// </summary>
		public bool CanSend
		{
			get
			{
				var commissioningsReport = ControllerStatusReport;

				switch (ReportSourceType)
				{
					case ControllerStatusReportSourceType.FromProject:
						return commissioningsReport.Project != null;
					case ControllerStatusReportSourceType.FromControllers:
						return commissioningsReport.ListOfControllerIds?.Count > 0;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Each command is created on first read and cached, so bindings always receive the same
		/// instance.
		/// </summary>
		private ICommand _selectFromSourceCommand;
		public ICommand SelectFromSourceCommand =>
			_selectFromSourceCommand ?? (_selectFromSourceCommand = new Command(async () => await Select()));

		private ICommand _sendReportCommand;
		public ICommand SendReportCommand =>
			_sendReportCommand ?? (_sendReportCommand = new Command(SendReportAsync));

		private ICommand _selectSourceTypeCommand;
		public ICommand SelectSourceTypeCommand =>
			_selectSourceTypeCommand ?? (_selectSourceTypeCommand = new Command(SelectSourceType));

		private ICommand _selectCommissioningsCommand;
		public ICommand SelectCommissioningsCommand =>
			_selectCommissioningsCommand ?? (_selectCommissioningsCommand = new Command(async () => await SelectCommissioningsAsync()));

		private ICommand _selectControllersCommand;
		public ICommand SelectControllersCommand =>
			_selectControllersCommand ?? (_selectControllersCommand = new Command(async () => await SelectControllersAsync()));

		private ICommand _selectProjectCommand;
		public ICommand SelectProjectCommand =>
			_selectProjectCommand ?? (_selectProjectCommand = new Command(async () => await SelectProjectAsync()));


		#endregion

		/// <summary>
		/// Source types other than the two handled do nothing.
		/// </summary>
		private async Task Select()
		{
			switch (ReportSourceType)
			{
				case ControllerStatusReportSourceType.FromProject:
					await SelectProjectAsync();
					break;
				case ControllerStatusReportSourceType.FromControllers:
					await SelectControllersAsync();
					break;
			}
		}
		
		/// <summary>
		/// Project mode with no project returns before the loading indicator is shown, so there is
		/// nothing to hide.
		/// </summary>
		private async void SendReportAsync()
		{
			try {
				if (ReportSourceType == ControllerStatusReportSourceType.FromProject &&
					this.ControllerStatusReport.Project == null)
				{
					return;
				}

				UserDialogs.ShowLoading(AppResources.PleaseWait);
				
				// This local shadows the property but refers to the same report object.
				var ControllerStatusReport = this.ControllerStatusReport;

				// A project picked from the list may not have its controllers attached yet; they
				// are loaded into the project before rendering.
				if (ControllerStatusReport.ControllerStatusReportSourceType == ControllerStatusReportSourceType.FromProject &&
					ControllerStatusReport.Project.Controllers == null)
				{
					await _projectDataStore.LoadControllersAsync(ControllerStatusReport.Project);
				}
				
				// Controller ids can be present without the matching controller objects;
				// UpdateControllersFromIds fills those in together with their commissionings.
				if (ControllerStatusReport.ControllerStatusReportSourceType == ControllerStatusReportSourceType.FromControllers &&
					ControllerStatusReport.ListOfControllers == null
					&& ControllerStatusReport.ListOfControllerIds.Count > 0)
				{
					await UpdateControllersFromIds(ControllerStatusReport);
				}

				var htmlString = ReportUtilities.GetHtmlPage(ControllerStatusReport);
				
				// An empty render shares nothing, but the loading indicator is still hidden below.
				if (!string.IsNullOrEmpty(htmlString)) {
					
					// The file name carries the local time in yyyyMMddHHmmss format, so successive
					// shares get distinct names.
					await _shareService.ShareHtmlPageAsync(htmlString,
						$"ControllerStatusReport-{DateTime.Now:yyyyMMddHHmmss}.html");
				}
				
				UserDialogs.HideLoading();
			}
			catch (Exception e) 
			{
				Track.TrackWarning(e, nameof(ControllerStatusReportViewModel), nameof(SendReportAsync));

				UserDialogs.HideLoading();
				await UserDialogs.ShowErrorDialogAsync(e.Message);
			}
		}

		/// <summary>
		/// With no known controllers no action sheet appears at all. The project option is offered
		/// only when projects exist, and the controllers option always.
		/// </summary>
		private void SelectSourceType()
		{
			if (_ControllersNumber == 0)
			{
				return;
			}

			var sourceTypeOptions = new List<ActionSheetOption>();

			if (_projectsNumber > 0)
			{
				sourceTypeOptions.Add(
					CreateActionSheetOption(ControllerStatusReportSourceType.FromProject, OnFromProjectSelected));
			}

			sourceTypeOptions.Add(CreateActionSheetOption(ControllerStatusReportSourceType.FromControllers,
				OnFromControllersSelected));
			var actionSheetConfig = new ActionSheetConfig {Options = sourceTypeOptions};

			UserDialogs.ActionSheet(actionSheetConfig);
		}

		private static ActionSheetOption CreateActionSheetOption(
			ControllerStatusReportSourceType ControllerStatusReportSourceType, Action action)
		{
			// The option label comes from the source-type-to-name converter, called directly with
			// null target type, parameter and culture.
			return new ActionSheetOption(((IValueConverter) new CommissioningReportSourceTypeToNameConverter())
				.Convert(ControllerStatusReportSourceType, null, null, null).ToString(), action);
		}

		/// <summary>
		/// The project picker opens only when no project is chosen yet. The notifications below
		/// fire after SelectProjectAsync returns, and OnOkSelectProject raises SelectionText and
		/// CanSend again once the user confirms.
		/// </summary>
		private async void OnFromProjectSelected()
		{
			ReportSourceType = ControllerStatusReportSourceType.FromProject;
			
			if (ControllerStatusReport.Project == null)
			{
				await SelectProjectAsync();
			}
			
			await RaisePropertyChanged(() => SelectFromSource);
			await RaisePropertyChanged(() => SelectionText);
			await RaisePropertyChanged(() => CanSend);
		}

		private async void OnFromControllersSelected()
		{
			ReportSourceType = ControllerStatusReportSourceType.FromControllers;
			
			// The picker opens only when the id list is null, so an existing empty selection does
			// not reopen it.
			if (ControllerStatusReport.ListOfControllerIds == null)
			{
				await SelectControllersAsync();
			}

			await RaisePropertyChanged(() => SelectFromSource);
			await RaisePropertyChanged(() => SelectionText);
			await RaisePropertyChanged(() => CanSend);
		}
		

		private async Task SelectCommissioningsAsync()
		{
			try
			{
				UserDialogs.ShowLoading(AppResources.PleaseWait);

				if (_commissionings == null)
				{
					_commissionings = await _commissioningDataStore.LoadAllAsync();
				}

				var selectedCommissionings = ControllerStatusReport.ListOfCommissioningIds;

				// With no prior selection every commissioning starts selected. ToList gives the
				// picker its own list, so the report's list changes only through
				// OnOkSelectCommissionings.
				_selectComissioningsViewModelParameter = new SelectCommissioningsViewModel.Parameter(false)
				{
					Commissionings = _commissionings,
					SelectedCommissionings = selectedCommissionings?.ToList()
											 ?? _commissionings.Select(d => d.Id).ToList(),
					OnOk = OnOkSelectCommissionings
				};

				UserDialogs.HideLoading();

				// Handoff to the picker view model, which looks its parameter up under its own
				// type name.
				MemoryCache[typeof(SelectCommissioningsViewModel).Name] = _selectComissioningsViewModelParameter;

				await ShowViewModel<SelectCommissioningsViewModel>();
			}
			catch (Exception exception)
			{
				Track.TrackWarning(exception, nameof(ControllerStatusReportViewModel), nameof(SelectCommissioningsAsync));

				UserDialogs.HideLoading();
				await UserDialogs.ShowErrorDialogAsync(exception.Message);
			}
		}

		/// <summary>
		/// Replaces both the id list and the object list on the report; the objects are filtered
		/// from the list that was handed to the picker.
		/// </summary>
		private void OnOkSelectCommissionings()
		{
			var commissioningsReport = ControllerStatusReport;

			var selectedCommissionings = _selectComissioningsViewModelParameter.SelectedCommissionings;
			
			commissioningsReport.ListOfCommissioningIds = selectedCommissionings;
			
			commissioningsReport.ListOfCommissionings = _selectComissioningsViewModelParameter.Commissionings
				.Where(c => selectedCommissionings.Contains(c.Id)).ToList();

			RaisePropertyChanged(() => SelectionText);
			RaisePropertyChanged(() => CanSend);
		}

		private async Task SelectControllersAsync()
		{
			try
			{
				UserDialogs.ShowLoading(AppResources.PleaseWait);

				if (_controllers == null)
				{
					_controllers = await _deviceDataStore.LoadAllAsync();
				}

				var selectedControllers = ControllerStatusReport.ListOfControllerIds;

				// Same pattern as commissionings: when the report has no ids yet, all known
				// controllers start selected.
				_selectControllerViewModelParameter = new SelectControllerViewModel.Parameter(false)
				{
					Controllers = _controllers,
					SelectedControllers = selectedControllers?.ToList() 
						?? _controllers.Select(d => d.Id).ToList(),
					OnOk = OnOkSelectDevice
				};

				UserDialogs.HideLoading();

				MemoryCache[typeof(SelectControllerViewModel).Name] = _selectControllerViewModelParameter;

				await ShowViewModel<SelectControllerViewModel>();
			}
			catch (Exception exception)
			{
				Track.TrackWarning(exception, nameof(ControllerStatusReportViewModel), nameof(SelectControllersAsync));

				UserDialogs.HideLoading();
				await UserDialogs.ShowErrorDialogAsync(exception.Message);
			}
		}

		/// <summary>
		/// Choosing controllers clears the project, so the report holds one source at a time.
		/// Commissionings are then reloaded for exactly the chosen controller ids.
		/// </summary>
		private async void OnOkSelectDevice()
		{
			var selectedControllers = _selectControllerViewModelParameter.SelectedControllers;
			var ControllerStatusReport = this.ControllerStatusReport;

			ControllerStatusReport.Project = null;
			ControllerStatusReport.ListOfControllerIds = selectedControllers;

			ControllerStatusReport.ListOfControllers = _selectControllerViewModelParameter.Controllers
				.Where(d => selectedControllers.Contains(d.Id)).ToList();

			var filter = new Filter { ControllerIds = ControllerStatusReport.ListOfControllerIds };
			var devicesCommissionings = await LoadDeviceCommissionings(filter);

			ControllerStatusReport.ListOfCommissionings = devicesCommissionings;
			
			await RaisePropertyChanged(() => SelectionText);
			await RaisePropertyChanged(() => CanSend);
		}

		private async Task SelectProjectAsync()
		{
			try
			{
				UserDialogs.ShowLoading(AppResources.PleaseWait);

				if (_projects == null)
				{
					_projects = await _projectDataStore.LoadAllAsync();
				}

				var ControllerStatusReport = this.ControllerStatusReport;

				// Preselects the first stored project and writes it to the report before the user
				// confirms. An empty project list makes the indexer throw, and the catch below
				// reports that.
				if (ControllerStatusReport.Project == null)
				{
					ControllerStatusReport.Project = _projects[0];
				}

				_selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
				{
					Projects = _projects,
					OnOk = OnOkSelectProject,
					AllowMultipleSelection = false,
					SelectedProjects = new List<int> { ControllerStatusReport.Project.Id }
				};

				UserDialogs.HideLoading();

				MemoryCache[typeof(SelectProjectViewModel).Name] = _selectProjectViewModelParameter;

				await ShowViewModel<SelectProjectViewModel>();
			}
			catch (Exception exception)
			{
				Track.TrackWarning(exception, nameof(ControllerStatusReportViewModel), nameof(SelectProjectAsync));

				UserDialogs.HideLoading();
				await UserDialogs.ShowErrorDialogAsync(exception.Message);
			}
		}

		/// <summary>
		/// An empty selection clears the project. A different id is looked up in the cached
		/// _projects, and First throws if the id is missing there. Commissionings are reloaded for
		/// the selected project ids even when that list is empty.
		/// </summary>
		private async void OnOkSelectProject()
		{
			var ControllerStatusReport = this.ControllerStatusReport;
			var selectedProjects = _selectProjectViewModelParameter.SelectedProjects;

			if (selectedProjects.Count == 0)
			{
				ControllerStatusReport.Project = null;
			}
			else if (ControllerStatusReport.Project == null || ControllerStatusReport.Project.Id != selectedProjects[0])
			{
				ControllerStatusReport.Project = _projects.First(x => x.Id == selectedProjects[0]);
			}

			var filter = new Filter { ProjectIds = selectedProjects };
			ControllerStatusReport.ListOfCommissionings = await LoadDeviceCommissionings(filter);

			await RaisePropertyChanged(() => SelectionText);
			await RaisePropertyChanged(() => CanSend);
		}

		/// <summary>
		/// Load errors are tracked and shown, then turned into an empty list, so callers always get
		/// a non-null list.
		/// </summary>
		private async Task<List<Models.App.Commissioning>> LoadDeviceCommissionings(Filter filter)
		{
			try
			{
				var commissionings = await _commissioningDataStore.LoadFilteredCommissioningsAsync(filter);

				return commissionings;
			}
			catch (Exception e)
			{
				Track.TrackWarning(e, nameof(ControllerStatusReportViewModel), nameof(LoadDeviceCommissionings));
				await UserDialogs.ShowErrorDialogAsync(e.Message);
				return new List<Models.App.Commissioning>();
			}
		}

		/// <summary>
		/// Reads all controllers from the store rather than the _controllers cache, then keeps
		/// those whose id is in the report, and loads commissionings using the same id filter.
		/// </summary>
		private async Task UpdateControllersFromIds(ControllerStatusReport ControllerStatusReport)
		{
			var filter = new Filter { ControllerIds = ControllerStatusReport.ListOfControllerIds };
			var controllers = await _deviceDataStore.LoadAllAsync();

			ControllerStatusReport.ListOfControllers = controllers
				.Where(d => ControllerStatusReport.ListOfControllerIds.Contains(d.Id)).ToList();
			
			ControllerStatusReport.ListOfCommissionings = await LoadDeviceCommissionings(filter);
		}
		
		#region IParameter

		/// <summary>
		/// Each instance creates a new empty report, which the view model then edits in place
		/// through its ControllerStatusReport property.
		/// </summary>
		public class Parameter : BaseViewModelParameter
		{
			public Parameter(bool isModal) : base(isModal)
			{
				ControllerStatusReport = new ControllerStatusReport();
			}

			public ControllerStatusReport ControllerStatusReport { get; }
		}

		#endregion
	}
}
