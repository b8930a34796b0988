/*
 * Lets the user narrow the stored commissioning records by period, dates, controller type,
 * projects and controllers, and shows how many records match out of the total. The Filter object
 * is kept in MemoryCache under a fixed key, so Start must run before Loaded or any command touches
 * Filter, and later visits reuse the same instance. Every selection ends in UpdateFilterAsync,
 * which asks the commissioning store for counts; when its flag is true it also recomputes the
 * allowed date span from the records that match without the date part. A changed project selection
 * clears the controller type, and a changed project selection or type clears the chosen
 * controllers and their cached list and sets the period back to All.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Commissioning
{
    public class CommissioningFilterViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Key of the shared Filter in MemoryCache; Start reads and writes it, so the filter
        /// survives leaving and reopening this view.
        /// </summary>
        public const string CommissioningFilterCacheKey = "CommissioningFilterCacheKey";
        private readonly ICommissioningDataStore _commissioningDataStore;
        private readonly IKnownControllersDataStore _deviceDataStore;
        private readonly IProjectDataStore _projectDataStore;
        private readonly IUserService _userService;
        private readonly IAppConfigurationService _appConfigurationService;
        /// <summary>
        /// Kept so OnOkSelectDevice can read the selection that the controller picker wrote back
        /// into it.
        /// </summary>
        private SelectControllerViewModel.Parameter _selectDeviceViewModelParameter;
        private ICommand _resetFilterCommand;
        private ICommand _selectFromCommand;
        private ICommand _selectToCommand;
        private ICommand _selectFromControllersCommand;
        private ICommand _selectProjectsCommand;
        private ICommand _selectPeriodCommand;
        private ICommand _selectControllerTypeCommand;
        /// <summary>
        /// Kept so OnOkSelectProject can read the selection that the project picker wrote back into
        /// it.
        /// </summary>
        private SelectProjectViewModel.Parameter _selectProjectViewModelParameter;
        /// <summary>
        /// Loaded on the first project selection and reused afterwards; nothing in this class sets
        /// it back to null.
        /// </summary>
        private List<Project> _projects;
        private string _ControllersStatus;
        private string _resultStatus;
        /// <summary>
        /// Loaded with the filter as it was at load time; ResetControllersFilterAsync sets it back
        /// to null so the next selection reloads it under the new project or type.
        /// </summary>
        private List<ControllerInfo> _Controllers;

        public Filter Filter { get; set; }

        public CommissioningFilterViewModel(ICommissioningDataStore commissioningDataStore, IKnownControllersDataStore deviceDataStore, IProjectDataStore projectDataStore, IUserService userService, IAppConfigurationService appConfigurationService)
        {
            _commissioningDataStore = commissioningDataStore;
            _projectDataStore = projectDataStore;
            _deviceDataStore = deviceDataStore;
            _userService = userService;
            _appConfigurationService = appConfigurationService;
            Title = AppResources.CommissioningsFilter;
        }

        //Command
        public ICommand ResetFilterCommand => _resetFilterCommand ?? (_resetFilterCommand = new Command(async () => await ResetFilterAsync()));
        /// <summary>
        /// Each command is created on its first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand SelectFromCommand => _selectFromCommand ?? (_selectFromCommand = new Command(async () => await SelectFromDateAsync()));
        public ICommand SelectToCommand => _selectToCommand ?? (_selectToCommand = new Command(async () => await SelectToDateAsync()));
        public ICommand SelectFromControllersCommand => _selectFromControllersCommand ?? (_selectFromControllersCommand = new Command(async () => await SelectControllersAsync()));
        public ICommand SelectProjectsCommand => _selectProjectsCommand ?? (_selectProjectsCommand = new Command(async () => await SelectProjectsAsync()));
        public ICommand SelectPeriodCommand => _selectPeriodCommand ?? (_selectPeriodCommand = new Command(SelectPeriod));
        public ICommand SelectControllerTypeCommand => _selectControllerTypeCommand ?? (_selectControllerTypeCommand = new Command(SelectControllerType));

        private void SelectPeriod()
        {
            // Supplies the display text of each period option; called directly with null target
            // type, parameter and culture.
            var converter = new FilterPeriodTypeValueConverter();
            // Builds one sheet option per period type; choosing it stores that type and triggers a
            // recount.
            Func<PeriodType, ActionSheetOption> optionGetter = (PeriodType periodType) =>
                new ActionSheetOption(converter.Convert(periodType, null, null, null).ToString(), async () => await SetFilterPeriodTypeAsync(periodType));

            var dialogConfig = new ActionSheetConfig
            {
                Options = new List<ActionSheetOption>
                {
                   optionGetter(PeriodType.All),
                   optionGetter(PeriodType.Day),
                   optionGetter(PeriodType.Period)
                }
            };
            // Shows the sheet and returns at once; the chosen option's action runs later.
            UserDialogs.ActionSheet(dialogConfig);
        }

        /// <summary>
        /// Depends on Filter.PeriodType, so SetFilterPeriodTypeAsync raises a change for it after
        /// switching the type.
        /// </summary>
        public string FirstDateText => Filter.PeriodType == PeriodType.Period ? AppResources.FromDay : AppResources.Day;

        private async Task SetFilterPeriodTypeAsync(PeriodType type)
        {
            Filter.PeriodType = type;

            switch (type)
            {
                // All leaves From and To as they are.
                case PeriodType.All:
                    break;
                case PeriodType.Day:
                    // A day period starts at the earliest available date and ends at the last
                    // second of that day, e.g. From at midnight of day D gives To at 23:59:59 of
                    // day D; with no MinimumDate both From and To become null.
                    Filter.From = Filter.MinimumDate;
                    Filter.To = Filter.From?.Date.AddDays(1).AddSeconds(-1);
                    break;
                case PeriodType.Period:
                    // A range starts as the full span of known dates.
                    Filter.From = Filter.MinimumDate;
                    Filter.To = Filter.MaximumDate;
                    break;
            }

            await RaisePropertyChanged("FirstDateText");
            // Dates only moved inside the known span, so the bounds are not recomputed.
            await UpdateFilterAsync(updateDateIntervals: false);
        }

        private async Task SelectControllersAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                // The store is queried only when no controller list is cached.
                _Controllers = _Controllers ?? await _deviceDataStore.LoadFilteredControllersAsync(Filter);

                // A null ControllerIds means no restriction, so the picker then starts with every
                // listed controller selected; otherwise it starts with the stored ids.
                _selectDeviceViewModelParameter = new SelectControllerViewModel.Parameter(false)
                {
                    Controllers = _Controllers,
                    SelectedControllers = Filter.ControllerIds == null ? _Controllers.Select(d => d.Id).ToList() : Filter.ControllerIds.ToList(),
                    OnOk = () => OnOkSelectDevice(),
                };

                UserDialogs.HideLoading();
                await this.ShowViewModel<SelectControllerViewModel>(_selectDeviceViewModelParameter);
            }
            catch (Exception ex)
            {
                ex.TrackWarning(GetType().Name, "SelectControllersAsync");
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        private async void OnOkSelectDevice()
        {
            // Null is stored only when every controller is selected and no project filter is set;
            // in every other case the selection is stored as an explicit id list.
            Filter.ControllerIds = _selectDeviceViewModelParameter.IsAllSelected && Filter.ProjectIds == null ? null : _selectDeviceViewModelParameter.SelectedControllers.ToList();
            // The controller choice changes which records match at all, so the date bounds are
            // recomputed.
            await UpdateFilterAsync(updateDateIntervals: true);
        }

        private async Task SelectProjectsAsync()
        {
            try
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);

                // The store is queried only when no project list is cached.
                _projects = _projects ?? await _projectDataStore.LoadAllAsync();

                // As with controllers, a null ProjectIds starts the picker with every project
                // selected.
                _selectProjectViewModelParameter = new SelectProjectViewModel.Parameter(false)
                {
                    Projects = _projects,

                    OnOk = () => OnOkSelectProject(),

                    SelectedProjects = Filter.ProjectIds == null ? _projects.Select(d => d.Id).ToList() : Filter.ProjectIds.ToList()
                };

                UserDialogs.HideLoading();
                await this.ShowViewModel<SelectProjectViewModel>(_selectProjectViewModelParameter);
            }
            catch (Exception ex)
            {
                ex.TrackWarning(GetType().Name, "SelectProjectsAsync");
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        private async void OnOkSelectProject()
        {
            var selectedProjectIds = _selectProjectViewModelParameter.SelectedProjects;

            // The controller type, and with it the controllers and period, is reset only when the
            // project set changed: from no filter to a subset, to a list of another size, or to a
            // same-size list holding a new id.
            if (Filter.ProjectIds == null)
            {
                if (!_selectProjectViewModelParameter.IsAllSelected)
                {
                    await ResetControllerTypeFilterAsync();
                }
            }
            else if (Filter.ProjectIds.Count == selectedProjectIds.Count)
            {
                // With equal counts one new id absent from the old list is enough; break keeps the
                // reset to a single call.
                foreach (var filteredProject in selectedProjectIds)
                {
                    if (!Filter.ProjectIds .Contains(filteredProject))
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

            // Selecting every project is stored as null, the same as having no project filter.
            Filter.ProjectIds = _selectProjectViewModelParameter.IsAllSelected ? null : selectedProjectIds.ToList();
            await UpdateFilterAsync(updateDateIntervals: true);
        }

        private async Task ResetControllerTypeFilterAsync()
        {
            Filter.ControllerType = null;
            // The type is cleared first, so the recount triggered inside
            // ResetControllersFilterAsync already runs without it.
            await ResetControllersFilterAsync();
        }

        private async Task ResetControllersFilterAsync()
        {
            Filter.ControllerIds = null;
            _Controllers = null; //Force refresh
            // Switching to All also runs a recount through SetFilterPeriodTypeAsync, before the
            // caller's own update.
            await SetFilterPeriodTypeAsync(PeriodType.All);
        }

        private async Task SelectFromDateAsync()
        {
            try
            {
                // The prompt is bounded by the date span from the last bound recomputation.
                var result = await UserDialogs.DatePromptAsync(new DatePromptConfig
                {
                    SelectedDate = Filter.From,
                    MinimumDate = Filter.MinimumDate,
                    MaximumDate = Filter.MaximumDate
                });

                if (result.Ok)
                {
                    // Only the date part is kept, so From starts at midnight.
                    Filter.From = result.SelectedDate.Date;
                    if (Filter.PeriodType == PeriodType.Day)
                    {
                        Filter.To = Filter.From.Value.Date.AddDays(1).AddSeconds(-1);
                    }
                    if (Filter.PeriodType == PeriodType.Period)
                    {
                        // In a range, To is kept unless it now lies before From; then it becomes
                        // the end of From's day, e.g. From on day 10 and To on day 8 gives To at
                        // 23:59:59 of day 10.
                        Filter.To = Filter.To < Filter.From ? Filter.From.Value.Date.AddDays(1).AddSeconds(-1) : Filter.To;
                    }
                    await UpdateFilterAsync(updateDateIntervals: false);
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("ResetFilterAsync", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileSelectingTheDate);
            }
        }

        private async Task SelectToDateAsync()
        {
            // The earliest selectable end is From, so the prompt does not offer a To before it.
            var result = await UserDialogs.DatePromptAsync(new DatePromptConfig
            {
                SelectedDate = Filter.To,
                MinimumDate = Filter.From,
                MaximumDate = Filter.MaximumDate
            });

            if (result.Ok)
            {
                // Stored as the last second of the chosen day, so To covers that day up to
                // 23:59:59.
                Filter.To = result.SelectedDate.Date.AddDays(1).AddSeconds(-1);
                await UpdateFilterAsync(updateDateIntervals: false);
            }
        }

        private void SelectControllerType()
        {
            var converter = new ControllerTypeToNameConverter();
            Func<ControllerTypes, string> convert = (ControllerTypes controllerType) => converter.Convert(controllerType, null, null, null).ToString();
            // All is always offered and maps to a null type; each other type is added only if the
            // app configuration reports it as supported.
            var actions = new List<ActionSheetOption>
            {
                new ActionSheetOption(AppResources.All, async () => await SetFilterControllerTypeAsync(null)),
            };

            if (_appConfigurationService.IsControllerTypeSupported(ControllerTypes.LuxEyeDali))
            {
                actions.Add(new ActionSheetOption(convert(ControllerTypes.LuxEyeDali), async () => await SetFilterControllerTypeAsync(ControllerTypes.LuxEyeDali)));
            }
            if (_appConfigurationService.IsControllerTypeSupported(ControllerTypes.LuxEyeSwitch))
            {
                actions.Add(new ActionSheetOption(convert(ControllerTypes.LuxEyeSwitch), async () => await SetFilterControllerTypeAsync(ControllerTypes.LuxEyeSwitch)));
            }
            if (_appConfigurationService.IsControllerTypeSupported(ControllerTypes.DaliEcoBt))
            {
                actions.Add(new ActionSheetOption(convert(ControllerTypes.DaliEcoBt), async () => await SetFilterControllerTypeAsync(ControllerTypes.DaliEcoBt)));
            }
            if (_appConfigurationService.IsControllerTypeSupported(ControllerTypes.DaliAcuBt))
            {
                actions.Add(new ActionSheetOption(convert(ControllerTypes.DaliAcuBt), async () => await SetFilterControllerTypeAsync(ControllerTypes.DaliAcuBt)));
            }
            if (_appConfigurationService.IsControllerTypeSupported(ControllerTypes.DaliEcoRtcBt))
            {
                actions.Add(new ActionSheetOption(convert(ControllerTypes.DaliEcoRtcBt), async () => await SetFilterControllerTypeAsync(ControllerTypes.DaliEcoRtcBt)));
            }

            var dialog = new ActionSheetConfig
            {
                Options = actions
            };
            UserDialogs.ActionSheet(dialog);
        }

        private async Task SetFilterControllerTypeAsync(ControllerTypes? type)
        {
            // A different type, All included, drops the chosen controllers and their cached list,
            // which belonged to the old type, and sets the period to All; choosing the same type
            // keeps them.
            if (Filter.ControllerType != type)
            {
                await ResetControllersFilterAsync();
            }
            Filter.ControllerType = type;
            // The date bounds are recomputed under the newly set type.
            await UpdateFilterAsync(updateDateIntervals: true);
        }

        //Loading data
        public override void Start()
        {
            base.Start();

            // The first visit creates the filter and caches it; later visits get that same
            // instance back, so selections persist while the cache holds it.
            if (!MemoryCache.ContainsKey(CommissioningFilterCacheKey))
            {
                Filter = new Filter();
                MemoryCache[CommissioningFilterCacheKey] = Filter;
            }
            else
            {
                Filter = MemoryCache[CommissioningFilterCacheKey] as Filter;
            }
        }

        public override async void Loaded()
        {
            base.Loaded();
            try
            {
                UserDialogs.ShowLoading("Loading ...");
                // Bounds are computed only while MinimumDate has no value, as on a new filter; a
                // cached filter with bounds keeps them.
                await UpdateFilterAsync(updateDateIntervals: !Filter.MinimumDate.HasValue);
                UserDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                UserDialogs.HideLoading();
                UserDialogs.Alert(ex.Message);
                ResultStatus = ex.Message;
                Logger.Current.Exception("Loaded", ex);
            }
        }

        //Filter logic
        private async Task ResetFilterAsync()
        {
            try
            {
                // The bounds are then recomputed from the reset filter.
                Filter.Reset();
                await UpdateFilterAsync(updateDateIntervals: true);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("ResetFilterAsync", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileResetingFilter);
            }
        }

        private async Task UpdateFilterAsync(bool updateDateIntervals)
        {
            // Raised before counting, so bound controls show the changed filter even if counting
            // fails.
            await RaisePropertyChanged("Filter");
            try
            {
                UserDialogs.ShowLoading("Filtering ...");

                int filtered;

                if (!updateDateIntervals)
                {
                    // Counts with the full filter; the other branch uses a count that also returns
                    // the earliest and latest matching dates.
                    filtered = await _commissioningDataStore.CountFilteredCommissioningsAsync(Filter);
                }
                else
                {
                    var countResult = await _commissioningDataStore.CountFilteredCommissioningsWithoutDateAsync(Filter);
                    filtered = countResult.Count;
                    // The bounds span whole days: MinimumDate at midnight of the earliest day,
                    // MaximumDate at 23:59:59 of the latest day.
                    Filter.MinimumDate = countResult.MinDate.Date;
                    Filter.MaximumDate = countResult.MaxDate.Date.AddDays(1).AddSeconds(-1);

                    // The filter and both description texts depend on the new bounds, so all three
                    // are raised again.
                    await RaisePropertyChanged("Filter");
                    await RaisePropertyChanged("FilterFromDateDescription");
                    await RaisePropertyChanged("FilterToDateDescription");
                }

                // The total is fetched on every update for the "Found filtered/total" status.
                var all = await _commissioningDataStore.CountAllAsync();

                UserDialogs.HideLoading();
                ResultStatus = $"Found {filtered}/{all} results";
            }
            catch (Exception ex)
            {
                UserDialogs.HideLoading();
                UserDialogs.Alert(ex.Message);
                // On failure the status line shows the error message in place of the counts.
                ResultStatus = ex.Message;
                Logger.Current.Exception("UpdateFilterAsync", ex);
            }
        }

        //Presentison logic
        public string ControllersStatus
        {
            get { return _ControllersStatus; }
            set
            {
                _ControllersStatus = value;
                RaisePropertyChanged("ControllersStatus");
            }
        }

        public string ResultStatus
        {
            get { return _resultStatus; }
            set
            {
                _resultStatus = value;
                RaisePropertyChanged("ResultStatus");
            }
        }

        public string FilterFromDateDescription
        {
            get
            {
                // Empty until a bound recomputation has set MinimumDate; the date is formatted
                // with the short date pattern of the current culture.
                if (!Filter.MinimumDate.HasValue)
                {
                    return string.Empty;
                }
                return $"{AppResources.FilterFromDateDescription} {Filter.MinimumDate:d}";
            }
        }

        public string FilterToDateDescription
        {
            get
            {
                // Empty until a bound recomputation has set MaximumDate; formatted like the
                // from-date description.
                if (!Filter.MaximumDate.HasValue)
                {
                    return string.Empty;
                }
                return $"{AppResources.FilterToDateDescription} {Filter.MaximumDate:d}";
            }
        }
    }
}
