/*
 * Edits a commissioning search filter and shows how many commissionings match it, with the user
 * narrowing results by period, dates, controllers, projects and controller type. Start takes the
 * Filter object from MemoryCache under a fixed key, or creates and stores one, so edits carry over
 * to later instances that find the cached entry. Every selection mutates that Filter and ends in
 * UpdateFilterAsync, which either recounts within the current dates or recounts without dates and
 * recomputes the earliest and latest available dates. Changing the project or controller type
 * selection clears the controller selection, the cached controller list and the period before the
 * new value is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Helpers;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;
using static Syrovio.Xamarin.Core.Extensions.Extensions;

namespace Syrovio.Xamarin.Core.ViewModels.Commissioning
{
    public class CommissioningFilterViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Start stores the Filter instance itself under this key, so later edits through Filter
        /// also change the cached entry.
        /// </summary>
        public const string CommissioningFilterCacheKey = "CommissioningFilterCacheKey";

        readonly ICommissioningDataStore _commissioningDataStore;

        readonly IKnownControllersDataStore _deviceDataStore;

        readonly IProjectDataStore _projectDataStore;

        readonly IUserDialogs _userDialogs;

        readonly IUserService _userService;

        /// <summary>
        /// Kept after the picker opens so OnOkSelectDevice can read back the selection and the
        /// IsAllSelected flag the picker writes into it.
        /// </summary>
        SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;

        ICommand _resetFilterCommand;
        ICommand _selectFromCommand;
        ICommand _selectToCommand;
        ICommand _selectFromControllersCommand;
        ICommand _selectProjectsCommand;
        ICommand _selectPeriodCommand;
        ICommand _selectControllerTypeCommand;

        /// <summary>
        /// Kept for OnOkSelectProject, which compares its selection against the project IDs
        /// currently in Filter.
        /// </summary>
        SelectProjectViewModel.Parameter _selectProjectViewModelParameter;

        /// <summary>
        /// Loaded on the first project picker open and reused afterwards, because nothing here ever
        /// clears it.
        /// </summary>
        List<Project> _projects;
        private string _ControllersStatus;
        private string _resultStatus;
        /// <summary>
        /// Loaded with the current Filter, so ResetControllersFilterAsync sets it to null whenever
        /// the project or type criteria change, forcing a reload on the next picker open.
        /// </summary>
        private List<ControllerInfo> _Controllers;

        public CommissioningFilterViewModel(ICommissioningDataStore commissioningDataStore, IKnownControllersDataStore deviceDataStore,
            IProjectDataStore projectDataStore, IUserDialogs userDialogs, IUserService userService)
        {
            _commissioningDataStore = commissioningDataStore;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _userDialogs = userDialogs;
            _userService = userService;

            Title = AppResources.CommissioningsFilter;
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always receive the same
        /// instance.
        /// </summary>
        public ICommand ResetFilterCommand => _resetFilterCommand ?? (_resetFilterCommand = new Command(async () => { await ResetFilterAsync(); }));

        public ICommand SelectFromCommand => _selectFromCommand ?? (_selectFromCommand = new Command(async () => { await SelectFromDateAsync(); }));

        public ICommand SelectToCommand => _selectToCommand ?? (_selectToCommand = new Command(async () => { await SelectToDateAsync(); }));

        public ICommand SelectFromControllersCommand => _selectFromControllersCommand ?? (_selectFromControllersCommand = new Command(async () => { await SelectControllersAsync(); }));

        public ICommand SelectProjectsCommand => _selectProjectsCommand ?? (_selectProjectsCommand = new Command(async () => { await SelectProjectsAsync(); }));


        /// <summary>
        /// SelectPeriod and SelectControllerType only open an action sheet; the real work runs in
        /// the option callbacks.
        /// </summary>
        public ICommand SelectPeriodCommand => _selectPeriodCommand ?? (_selectPeriodCommand = new Command(SelectPeriod));


        public ICommand SelectControllerTypeCommand => _selectControllerTypeCommand ?? (_selectControllerTypeCommand = new Command(SelectControllerType));


        private void SelectPeriod()
        {
            var converter = new FilterPeriodTypeValueConverter();

            // The converter supplies the option label, and each option's callback applies its own
            // period value.
            Func<PeriodType, ActionSheetOption> createPeriodType = (periodType) => {
                return new ActionSheetOption(converter.Convert(periodType, null, null, null).ToString(), async () => { await SetFilterPeriodTypeAsync(periodType); });
            };


            var config = new ActionSheetConfig
            {
                Options = new List<ActionSheetOption> {
                    createPeriodType(PeriodType.All),
                    createPeriodType(PeriodType.Day),
                    createPeriodType(PeriodType.Period),
                }
            };
        
            _userDialogs.ActionSheet(config);
        }

        public string FirstDateText
        {
            get
            {
                // The first date field is labelled as a range start only in Period mode; in Day
                // and All it is a single day.
                if (Filter.PeriodType == PeriodType.Period)
                {
                    return AppResources.FromDay;
                }
                else
                {
                    return AppResources.Day;
                }
            }
        }


        /// <summary>
        /// Day sets the range to the full earliest available day: MinimumDate D 00:00:00 gives To =
        /// D 23:59:59. Period spans all available dates.
        /// </summary>
        async System.Threading.Tasks.Task SetFilterPeriodTypeAsync(PeriodType type)
        {
            Filter.PeriodType = type;

            switch (type)
            {
                case PeriodType.Day:
                    Filter.From = Filter.MinimumDate;
                    // From is nullable, so when MinimumDate is not yet known To also stays null.
                    Filter.To = Filter.From?.Date.AddDays(1).AddSeconds(-1);
                    break;
                case PeriodType.Period:
                    Filter.From = Filter.MinimumDate;
                    Filter.To = Filter.MaximumDate;
                    break;
                // All leaves From and To as they were.
                case PeriodType.All:
                    break;
            }
          
            RaisePropertyChanged(nameof(FirstDateText));
            // The period does not change which dates exist, so only a recount is needed, not new
            // bounds.
            await UpdateFilterAsync(false);
        }

        async System.Threading.Tasks.Task SelectControllersAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if(_Controllers == null)
                {
                    _Controllers = await _deviceDataStore.LoadFilteredControllersAsync(Filter);
                }

                // A null ControllerIds means no restriction, so the picker starts with every
                // loaded controller ticked.
                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(false)
                {
                    Controllers = _Controllers,
                    SelectedControllers = Filter.ControllerIds == null ? _Controllers.Select(d => d.Id).ToList() : Filter.ControllerIds.ToList(),
                    OnOk = OnOkSelectDevice,
                    
                };
                _userDialogs.HideLoading();
                ShowViewModel<SelectControllerViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name, nameof(SelectControllersAsync));
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        async void OnOkSelectDevice()
        {
            // Everything selected becomes null (no restriction) only when no project filter is
            // active; with a project filter the explicit list is kept.
            Filter.ControllerIds = _selectDeviceViewModelParameter.IsAllSelected && Filter.ProjectIds == null ?
                                            null :
                                            _selectDeviceViewModelParameter.SelectedControllers.ToList();

            // The controller set changes which commissionings exist, so the date bounds are
            // recomputed.
            await UpdateFilterAsync(true);
        }

      
        async System.Threading.Tasks.Task SelectProjectsAsync()
        {
            try
            {
                _userDialogs.ShowLoading(AppResources.PleaseWait);

                if (_projects == null)
                {
                    _projects = await _projectDataStore.LoadAllAsync();
                }

                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,
                    OnOk = OnOkSelectProject,
                    SelectedProjects = Filter.ProjectIds == null ?
                        _projects.Select(d => d.Id).ToList() :
                        Filter.ProjectIds.ToList()
                };

                _userDialogs.HideLoading();
                ShowViewModel<SelectProjectViewModel>(_selectProjectViewModelParameter);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, this.GetType().Name, nameof(SelectProjectsAsync));
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Clears the controller type (and through it controllers and period) only when the project
        /// selection really changed. Examples: old {1,2}, new {2,1} gives no reset; old {1,2}, new
        /// {1,3} resets on ID 3; old null (all) to a partial selection resets.
        /// </summary>
        async void OnOkSelectProject()
        {
            var selectedProjectIds = _selectProjectViewModelParameter.SelectedProjects;

            if (Filter.ProjectIds == null)
            {
                if (!_selectProjectViewModelParameter.IsAllSelected)
                {
                    await ResetControllerTypeFilterAsync();
                }
            }
            else
            {
                // Equal counts plus every new ID already present means the two sets are equal, so
                // nothing is reset.
                if (Filter.ProjectIds.Count == selectedProjectIds.Count)
                {
                    foreach (var id in selectedProjectIds)
                    {
                        if (!Filter.ProjectIds.Contains(id))
                        {
                            await ResetControllerTypeFilterAsync();
                            break;
                        }
                    }
                }
                else
                {
                    await ResetControllerTypeFilterAsync();
                }
            }
         
            // Must run after the comparison above, which reads the old ProjectIds.
            Filter.ProjectIds = _selectProjectViewModelParameter.IsAllSelected ?
                                            null :
                                            selectedProjectIds.ToList();

            // The reset path has already run a recount; this run also recomputes the date bounds
            // for the new project set.
            await UpdateFilterAsync(true);
        }

        async System.Threading.Tasks.Task ResetControllerTypeFilterAsync()
        {
            Filter.ControllerType = null;
            await ResetControllersFilterAsync();
        }

        /// <summary>
        /// The period switches to All because the current From/To may lie outside the dates that
        /// remain under the new criteria.
        /// </summary>
        async System.Threading.Tasks.Task ResetControllersFilterAsync()
        {
            Filter.ControllerIds = null;
            _Controllers = null;
            // This triggers a recount without new bounds; callers then run their own
            // UpdateFilterAsync(true).
            await SetFilterPeriodTypeAsync(PeriodType.All);
        }

        async System.Threading.Tasks.Task SelectFromDateAsync()
        {
            try
            {
                // The picker is limited to the available bounds from the last
                // UpdateFilterAsync(true).
                var result = await _userDialogs.DatePromptAsync(new DatePromptConfig() { SelectedDate = Filter.From, MinimumDate = Filter.MinimumDate, MaximumDate = Filter.MaximumDate });

                if (result.Ok)
                {
                    // Time is dropped so From always starts at midnight of the chosen day.
                    var selectedDate = result.SelectedDate.Date;
                    Filter.From = selectedDate;

                    if (Filter.PeriodType == PeriodType.Day)
                    {
                        Filter.To = selectedDate.AddDays(1).AddSeconds(-1);
                    }

                    if (Filter.PeriodType == PeriodType.Period)
                    {
                        // In Period mode an end before the new start moves to the end of the start
                        // day: To = day 3 23:59:59, new From = day 5, so To becomes day 5
                        // 23:59:59. A later To is kept.
                        Filter.To = Filter.To < Filter.From ? selectedDate.AddDays(1).AddSeconds(-1) : Filter.To;
                    }

                    await UpdateFilterAsync(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(ResetFilterAsync), ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileSelectingTheDate);
            }
        }

        async System.Threading.Tasks.Task SelectToDateAsync()
        {
            // MinimumDate is From, so the end cannot be picked before the start. Unlike
            // SelectFromDateAsync, this method catches no exceptions.
            var result = await _userDialogs.DatePromptAsync(new DatePromptConfig() { SelectedDate = Filter.To, MinimumDate = Filter.From, MaximumDate = Filter.MaximumDate });

            if (result.Ok)
            {
                // Stored as the last second of the chosen day, so that whole day is included.
                Filter.To = result.SelectedDate.Date.AddDays(1).AddSeconds(-1);
                await UpdateFilterAsync(false);
            }
        }

        void SelectControllerType()
        {
            var converter = new ControllerTypeToNameConverter();

            Func<ControllerType, string> getFilterText = (controllerType) =>
            {
               return converter.Convert(controllerType, null, null, null).ToString();
            };

            // All is always offered first and maps to null; each supported type is then added in a
            // fixed order.
            var actionSheetOptions = new List<ActionSheetOption> { new ActionSheetOption(AppResources.All, async () => { await SetFilterControllerTypeAsync(null); }) };

            if (_userService.IsControllerTypeSupported(ControllerType.Dali))
            {
                actionSheetOptions.Add(new ActionSheetOption(getFilterText(ControllerType.Dali), async () => { await SetFilterControllerTypeAsync(ControllerType.Dali); }));
            }

            if (_userService.IsControllerTypeSupported(ControllerType.Switch))
            {
                actionSheetOptions.Add(new ActionSheetOption(getFilterText(ControllerType.Switch), async () => { await SetFilterControllerTypeAsync(ControllerType.Switch); }));
            }

            if (_userService.IsControllerTypeSupported(ControllerType.DaliEcoBt))
            {
                actionSheetOptions.Add(new ActionSheetOption(getFilterText(ControllerType.DaliEcoBt), async () => { await SetFilterControllerTypeAsync(ControllerType.DaliEcoBt); }));
            }

            if (_userService.IsControllerTypeSupported(ControllerType.DaliBt))
            {
                actionSheetOptions.Add(new ActionSheetOption(getFilterText(ControllerType.DaliBt), async () => { await SetFilterControllerTypeAsync(ControllerType.DaliBt); }));
            }

            var config = new ActionSheetConfig { Options = actionSheetOptions };
            _userDialogs.ActionSheet(config);
        }

        async System.Threading.Tasks.Task SetFilterControllerTypeAsync(ControllerType? type)
        {
            // Picking the type already set keeps the controller selection. The reset's recount
            // still uses the old type, since the new one is assigned only below.
            if (Filter.ControllerType != type)
            {
                await ResetControllersFilterAsync();
            }

            Filter.ControllerType = type;
           
            // The type changes which commissionings exist, so the date bounds are recomputed.
            await UpdateFilterAsync(true);
        }

        public override void Start()
        {
            base.Start();

            if (MemoryCache.ContainsKey(CommissioningFilterCacheKey))
            {
                // The `as` cast gives null if the cached entry is not a Filter.
                Filter = MemoryCache[CommissioningFilterCacheKey] as Filter;
            }
            else
            {
                Filter = new Filter();
                MemoryCache[CommissioningFilterCacheKey] = Filter;
            }
        }

        /// <summary>
        /// A fresh Filter has no MinimumDate, so the first load computes the bounds; a cached
        /// Filter already has them and is only recounted.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            try
            {
                _userDialogs.ShowLoading("Loading ...");
                // Errors in UpdateFilterAsync are caught inside it, so this catch handles failures
                // around it, such as the loading dialog.
                await UpdateFilterAsync(!Filter.MinimumDate.HasValue);
                _userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                _userDialogs.HideLoading();
                _userDialogs.Alert(ex.Message);
                ResultStatus = ex.Message;
                Logger.Current.Exception(nameof(Loaded), ex);
            }
        }

        async System.Threading.Tasks.Task ResetFilterAsync()
        {
            try
            {
                // Reset bounds come from UpdateFilterAsync(true) afterwards, since the criteria
                // may change which dates exist.
                Filter.Reset();
                await UpdateFilterAsync(true);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(ResetFilterAsync), ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileResetingFilter);
            }
        }

        /// <summary>
        /// With updateDateIntervals the count ignores From/To and returns the earliest and latest
        /// matching dates, which become the picker bounds; otherwise the count uses the full
        /// filter. Both paths compare against the total of all commissionings.
        /// </summary>
        async System.Threading.Tasks.Task UpdateFilterAsync(bool updateDateIntervals)
        {
            // Raised before the awaits so bound controls show the edited values at once.
            RaisePropertyChanged(nameof(Filter));

            try
            {
                _userDialogs.ShowLoading("Filtering ...");

                int filtered;

                if (updateDateIntervals)
                {
                    var result = await _commissioningDataStore.CountFilteredCommissioningsWithoutDateAsync(Filter);
                    filtered = result.Count;
                    // MinimumDate is midnight of the earliest day; MaximumDate is the last second
                    // of the latest day, e.g. latest D 14:30 gives D 23:59:59.
                    Filter.MinimumDate =result.MinDate.Date;
                    Filter.MaximumDate = result.MaxDate.Date.AddDays(1).AddSeconds(-1);
                    RaisePropertyChanged(nameof(Filter));
                    // The description properties are computed from the bounds and have no setters,
                    // so they have to be raised here.
                    RaisePropertyChanged(nameof(FilterFromDateDescription));
                    RaisePropertyChanged(nameof(FilterToDateDescription));
                }
                else
                {
                    filtered = await _commissioningDataStore.CountFilteredCommissioningsAsync(Filter);
                }

                var overAll = await _commissioningDataStore.CountAllAsync();
                _userDialogs.HideLoading();

                // E.g. 12 matches of 40 stored commissionings shows "Found 12/40 results".
                ResultStatus = $"Found {filtered}/{overAll} results";
            }
            catch (Exception ex)
            {
                // Failures are shown as an alert and in ResultStatus and are not rethrown, so
                // callers' later steps still run.
                _userDialogs.HideLoading();
                _userDialogs.Alert(ex.Message);
                ResultStatus = ex.Message;
                Logger.Current.Exception(nameof(UpdateFilterAsync), ex);
            }
        }

        public Filter Filter { get; set; }


        public string ControllersStatus
        {
            get => _ControllersStatus;
            set
            {
                _ControllersStatus = value;
                RaisePropertyChanged(nameof(ControllersStatus));
            }
        }

        public string ResultStatus
        {
            get => _resultStatus;
            set
            {
                _resultStatus = value;
                RaisePropertyChanged(nameof(ResultStatus));
            }
        }

        public string FilterFromDateDescription
        {
            get
            {
                // Stays empty until the first UpdateFilterAsync(true) sets the bounds. The :d
                // format gives the short date of the current culture.
                if (!Filter.MinimumDate.HasValue)
                {
                    return String.Empty;
                }
                return $"{AppResources.FilterFromDateDescription} { Filter.MinimumDate.Value:d}";
            }
        }

        public string FilterToDateDescription
        {
            get
            {
                if (!Filter.MaximumDate.HasValue)
                {
                    return String.Empty;
                }
                return $"{AppResources.FilterToDateDescription} { Filter.MaximumDate.Value:d}";
            }
        }

    }
}
