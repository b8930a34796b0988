/*
 * Shows stored commissioning records as a list of items that can be sorted, filtered, selected and
 * tapped. Start reads the navigation parameter, subscribes to controller connection events and
 * takes the filter from MemoryCache, creating it if absent. Loading from the data store uses that
 * filter, so Start must run before any load. Refreshes come on resume, when the controller reaches
 * Ready, and on filter reset. Tapping an item opens an action sheet that leads to read-only
 * controller info, a notification list or a read-only configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Commissioning;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class CommissioningsListViewModel : ListBaseViewModel<CommissioningViewModel>
    {
        #region Constructor

        /// <summary>
        /// Sets the page title, starts with an empty observable item collection and sorts by time
        /// by default.
        /// </summary>
        public CommissioningsListViewModel(IUserDialogs userDialogs, ICommissioningDataStore commissioningDataStore) : base(userDialogs)
        {
            _commissioningDataStore = commissioningDataStore;
            Title = AppResources.CommissioningsHistory;
            Items = new ObservableCollectionEx<CommissioningViewModel>();
            Sortby = SortBy.Time;
        }

        /// <summary>
        /// Start sets this to false when the page is opened from controller info. It then hides the
        /// filter state in IsFilterSet and makes the ControllerInfo action close this page instead
        /// of opening another one.
        /// </summary>
        public bool ShowFilterUi { get; set; } = true;

        #endregion

        #region Members

        private readonly ICommissioningDataStore _commissioningDataStore;
        private ICommand _resetFilterCommand;
        /// <summary>
        /// Stays null until Start runs. After that it is the same instance held in MemoryCache
        /// under the filter key, so every holder of that cache entry sees the same filter object.
        /// </summary>
        private Filter _filter;
        
        #endregion

        #region Bindings

        protected override string NoItemsAvailableTxt => AppResources.NoCommissioningsAvailable;

        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoCommissioningsAvailableForThisFilter;

        /// <summary>
        /// Name sorting uses the controller name stored in each commissioning, not the item's own
        /// Name.
        /// </summary>
        protected override Func<CommissioningViewModel, string> ItemSortNameSelector => p => p.Commissioning.ControllerInfo.Name;

        protected override Func<CommissioningViewModel, DateTime> ItemSortDateSelector => p => p.Date;

        /// <summary>
        /// A new Command is built on every get, while ResetFilterCommand is built once and reused.
        /// </summary>
        public ICommand OpenFilterCommand => new Command(OpenFilter);

        private void OpenFilter()
        {
            ShowViewModel<CommissioningFilterViewModel>();
        }

        /// <summary>
        /// Loads only the commissionings that match _filter and wraps each one with this list's
        /// select and click callbacks. Selection is allowed only as IsSelectable reports, which is
        /// false when no Parameter was passed.
        /// </summary>
        protected override async Task<List<CommissioningViewModel>> LoadAllFromDataStoreAsync()
        {
            return (await _commissioningDataStore.LoadFilteredCommissioningsAsync(_filter))
                .Select(p =>
                            {
                                return new CommissioningViewModel(p, SelectItemAction, ClickItemAction) { IsSelectingAllowed = IsSelectable };
                            }).ToList();
        }

        public override void Start()
        {
            base.Start();

            try
            {
                // The result is null when ClassParameter is not a Parameter. The check below hides
                // the filter UI only for an explicit true.
                var isCalledFromControllerInfo = (ClassParameter as Parameter)?.IsCalledFromControllerInfo;
                if (isCalledFromControllerInfo != null && isCalledFromControllerInfo == true)
                {
                    ShowFilterUi = false;
                }
                
                // subscribe to ControllerConnectionStateChanged
                EventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnDeviceDisconnected);

                // A cache entry that is not a Filter is replaced by a fresh Filter for this
                // instance only; that fresh filter is not written back to the cache.
                if (MemoryCache.ContainsKey("CommissioningFilterCacheKey"))
                    _filter = MemoryCache["CommissioningFilterCacheKey"] as Filter ?? new Filter();
                else
                {
                    _filter = new Filter();
                    MemoryCache["CommissioningFilterCacheKey"] = _filter;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the page still opens, but _filter may
                // stay unset.
                Logger.Current.Exception(nameof(Start), e);
            }
        }

        /// <summary>
        /// Only the Ready state triggers a reload, and every other connection state is ignored.
        /// Errors are logged and then rethrown.
        /// </summary>
        private void OnDeviceDisconnected(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            try
            {
                if(controllerConnectionStateMessage.ControllerState == ConnectionState.Ready)
                {
                    // show/hide controller specific commissionings
                    RefreshCommissionings();
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(OnDeviceDisconnected), e);
                throw;
            }
        }

        public override void Resumed()
        {
            base.Resumed();
            RefreshCommissionings();
        }

        /// <summary>
        /// Reloads through the base class's Loaded and raises IsFilterSet by name, since that
        /// property is computed from _filter and nothing else raises its change.
        /// </summary>
        private void RefreshCommissionings()
        {
            Loaded();
            RaisePropertyChanged("IsFilterSet");
        }

        protected override async void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            var selectedViewModel = (CommissioningViewModel) selItemViewModel;

            // The title is the item name followed by the date in the full "f" pattern of the app
            // culture, such as a name followed by a weekday, date and short time.
            var title = $"{selectedViewModel.Name} {selectedViewModel.Date.ToString("f", AppResources.Culture)}";
            // The sheet has a cancel button, no destructive button and three options. The returned
            // text is compared against the same resource strings below, so a cancel matches none
            // of them and nothing happens.
            var action = await _userDialogs.ActionSheetAsync(title, AppResources.Cancel, null, CancellationToken.None, AppResources.ControllerInfo, AppResources.ControllerStatus, AppResources.Configuration);

            try
            {
                if (action == AppResources.ControllerInfo)
                {
                    if (ShowFilterUi)
                    {
                        OpenControllerInfo(selectedViewModel.Commissioning);
                    }
                    else
                    {
                        // A modal page is closed with Cancel and a pushed page with Close.
                        if (ClassParameter.IsModal)
                            Cancel();
                        else
                            Close();
                    }
                }
                else if (action == AppResources.ControllerStatus)
                {
                    OpenNotificationStatus(selectedViewModel.Commissioning);
                }
                else if (action == AppResources.Configuration)
                {
                    OpenConfiguration(selectedViewModel.Commissioning);
                }
            }
            catch (Exception e)
            {
                // Errors are shown and logged here rather than rethrown, because this is an async
                // void handler.
                await _userDialogs.ShowErrorDialogAsync(e.Message);
                Logger.Current.Exception(nameof(ClickItemAction), e);
            }

        }

        private void OpenNotificationStatus(Commissioning commissioning)
        {
            try
            {
                // A non-modal notification page receives the list built from this commissioning.
                var viewModelParameter = new NotificationInfoViewModel.Parameter(isModal: false) { NotificationList = GetNotificationList(commissioning) };

                ShowViewModel<NotificationInfoViewModel>(viewModelParameter);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(OpenNotificationStatus), e);
                _userDialogs.ShowErrorDialogAsync(e.Message);
            }
        }

        /// <summary>
        /// Lists error names first, then the presentation mode message, then the motion detection
        /// test message. For example, two controller errors plus presentation mode give three
        /// entries. A null commissioning gives an empty list.
        /// </summary>
        private List<string> GetNotificationList(Commissioning commissioning)
        {
            try
            {
                var notificationList = new List<string>();
                if (commissioning != null)
                {
                    var errorNames = ReportUtilities.GetErrorNameAsStrings(commissioning.ControllerErrors);
                    foreach (var errorName in errorNames)
                        notificationList.Add(errorName);
                    if (commissioning.PresentationMode) notificationList.Add(AppResources.NotificationPresentationModeMessage);
                    if (commissioning.IsInPirTestMode) notificationList.Add(AppResources.MotionDetectionTestActive);
                }
                return notificationList;
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(GetNotificationList), e);
                throw;
            }
        }

        private void OpenConfiguration(Commissioning commissioning)
        {
            try
            {
                // Opens the stored configuration as a read-only, non-modal page.
                var viewModelParameter = new ConfigurationBaseViewModel.Parameter(isModal: false)
                {
                    Configuration = commissioning.Configuration,
                    IsReadOnly = true
                };
                ShowViewModel<ConfigurationViewModel>(viewModelParameter);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(OpenConfiguration), e);
                throw;
            }
        }

        private void OpenControllerInfo(Commissioning commissioning)
        {
            try
            {
                // Opens the stored controller info as a read-only, non-modal page.
                var viewModelParameter = new ControllerInfoViewModel.Parameter(isModal: false)
                {
                    ControllerInfo = commissioning.ControllerInfo,
                    IsReadOnly = true
                };
                ShowViewModel<ControllerInfoViewModel>(viewModelParameter);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(OpenControllerInfo), e);
                throw;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Errors are logged and rethrown, so the caller can react to a failed removal.
        /// </summary>
        protected override async Task RemoveItemFromDataStoreAsync(CommissioningViewModel item)
        {
            try
            {
                await _commissioningDataStore.RemoveAsync(item.Commissioning);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(RemoveItemFromDataStoreAsync), e);
                throw;
            }
        }

        #endregion

        #region Filter

        public ICommand ResetFilterCommand => _resetFilterCommand ?? (_resetFilterCommand = new Command(ResetFilterAsync));

        /// <summary>
        /// Runs synchronously despite its name. Reset changes the shared cached filter in place, so
        /// later users of the cache entry also see the cleared filter, and then the list reloads.
        /// </summary>
        private void ResetFilterAsync()
        {
            try
            {
                _filter.Reset();
                RefreshCommissionings();
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(ResetFilterAsync), e);
                throw;
            }
        }

        /// <summary>
        /// Stays false while the filter UI is hidden, even if the filter has values set.
        /// </summary>
        public bool IsFilterSet => _filter.IsSet && ShowFilterUi;

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            /// <summary>
            /// Items can be selected by default when a Parameter is passed.
            /// </summary>
            public bool IsSelectable { get; set; } = true;

            public bool IsCalledFromControllerInfo { get; set; } = false;
        }

        /// <summary>
        /// Falls back to false when no Parameter was passed, which differs from the Parameter
        /// default of true.
        /// </summary>
        public bool IsSelectable => (ClassParameter as Parameter)?.IsSelectable ?? false;
    }

    #endregion
}
