/*
 * Lists stored commissioning records, loaded from the commissioning data store through a filter
 * object kept in MemoryCache under a fixed key so it persists between visits to this page. Start
 * must run before any load or IsFilterSet read, because it is what sets the filter. ViewAppeared
 * and offline connection events both call the base class's Loaded and then re-raise IsFilterSet.
 * Tapping an item shows an action sheet that opens read-only controller info, a notification list
 * built from the record, or a read-only configuration view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Commissioning;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Prism.Events;
using Xamarin.Forms;
using Syrovio.Bt.Core.Events;

namespace Syrovio.Bt.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class CommissioningsListViewModel : ListBaseViewModel<CommissioningViewModel>
    {
        private readonly ICommissioningDataStore _commissioningDataStore;
        private ICommand _resetFilterCommand;
        /// <summary>
        /// Stays null until Start runs. It is the same object stored in MemoryCache, so Reset here
        /// also changes the cached filter.
        /// </summary>
        private Filter _filter;

        /// <summary>
        /// Start sets this to false when the page is opened from controller info. That hides the
        /// filter indicator and changes what the ControllerInfo action does.
        /// </summary>
        public bool ShowFilterUi { get; set; } = true;

        public CommissioningsListViewModel(IUserDialogs userDialogs, ICommissioningDataStore commissioningDataStore)
            : base(userDialogs)
        {
            _commissioningDataStore = commissioningDataStore;
            Title = AppResources.CommissioningsHistory;
            Items = new ObservableCollectionEx<CommissioningViewModel>();
            Sortby = SortBy.Time;
        }

        protected override string NoItemsAvailableTxt => AppResources.NoCommissioningsAvailable;
        protected override string NoItemsAvailableForThisFilterTxt => AppResources.NoCommissioningsAvailableForThisFilter;

        /// <summary>
        /// Sorting by name uses the controller's name, not the item's Name property.
        /// </summary>
        protected override Func<CommissioningViewModel, string> ItemSortNameSelector => (p) => p.Commissioning.ControllerInfo.Name;
        protected override Func<CommissioningViewModel, DateTime> ItemSortDateSelector => p => p.Date;

        /// <summary>
        /// Unlike ResetFilterCommand, this getter builds a new Command on every read.
        /// </summary>
        public ICommand OpenFilterCommand => new Command(OpenFilter);

        private void OpenFilter()
        {
            ShowViewModel<CommissioningFilterViewModel>(null);
        }

        protected override async Task<List<CommissioningViewModel>> LoadAllFromDataStoreAsync()
        {
            // Each record is wrapped with the base select and click callbacks, and selection is
            // allowed only if the page parameter allows it.
            return (await _commissioningDataStore.LoadFilteredCommissioningsAsync(_filter)).Select(p => new CommissioningViewModel(p, SelectItemAction, ClickItemAction) { IsSelectingAllowed = IsSelectable }).ToList();
        }

        public override void Start()
        {
            base.Start();

            try
            {
                // Any other parameter type, or none, leaves ShowFilterUi at its default of true.
                if (ClassParameter is Parameter parameter)
                {
                    if (parameter.IsCalledFromControllerInfo)
                    {
                        ShowFilterUi = false;
                    }
                }

                EventAggregator.Subscribe<ActiveControllerConnectionStateEvent, ControllerConnectionStateMessage>(OnDeviceDisconnected);

                // If the cached entry is not a Filter, a fresh one is used but not written back to
                // the cache.
                if (MemoryCache.ContainsKey("CommissioningFilterCacheKey"))
                {
                    _filter = MemoryCache["CommissioningFilterCacheKey"] as Filter ?? new Filter();
                }
                else
                {
                    _filter = new Filter();
                    MemoryCache["CommissioningFilterCacheKey"] = _filter;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so _filter can remain null afterwards.
                Logger.Current.Exception(nameof(Start), ex);
            }
        }

        private void OnDeviceDisconnected(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            try
            {
                // Only the Offline state triggers a refresh; every other state is ignored.
                if (controllerConnectionStateMessage.ControllerState == ControllerState.Offline)
                {
                    RefreshCommissionings();
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OnDeviceDisconnected), ex);
                throw;
            }
        }

        /// <summary>
        /// Nothing is awaited here, so the refresh runs synchronously on appearance.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            RefreshCommissionings();
        }

        private void RefreshCommissionings()
        {
            Loaded();
            // Raised after loading so the reset indicator reflects the current filter, for example
            // right after ResetFilterAsync.
            RaisePropertyChanged(nameof(IsFilterSet));
        }

        protected override async void ClickItemAction(ListItemViewModel selItemViewModel)
        {
            var itemViewModel = (CommissioningViewModel)selItemViewModel;

            // The format "f" gives a full date with short time in the app culture, so the title
            // reads as the controller name followed by that date and time.
            var description = itemViewModel.Name + " " + itemViewModel.Date.ToString("f", AppResources.Culture);

            // The sheet returns the tapped button's text. Cancel matches none of the branches
            // below and does nothing.
            var selectedAction = await _userDialogs.ActionSheetAsync(description, AppResources.Cancel, null, CancellationToken.None, AppResources.ControllerInfo, AppResources.ControllerStatus, AppResources.Configuration);

            try
            {
                if (selectedAction == AppResources.ControllerInfo)
                {
                    // When opened from controller info, choosing controller info returns to that
                    // page instead of opening another one: Cancel if modal, Close otherwise.
                    if (ShowFilterUi)
                    {
                        OpenControllerInfo(itemViewModel.Commissioning);
                    }
                    else if (ClassParameter.IsModal)
                    {

                        Cancel();
                    }
                    else
                    {
                        Close();
                    }


                }
                else if (selectedAction == AppResources.ControllerStatus)
                {
                    OpenNotificationStatus(itemViewModel.Commissioning);
                }
                else if (selectedAction == AppResources.Configuration)
                {
                    OpenConfiguration(itemViewModel.Commissioning);
                }
            }
            catch (Exception ex)
            {
                // Errors rethrown by the Open helpers end up here; the error dialog is awaited
                // before the error is logged.
                await _userDialogs.ShowErrorDialogAsync(ex.Message);
                Logger.Current.Exception(nameof(ClickItemAction), ex);
            }
        }


        private void OpenNotificationStatus(Models.App.Commissioning commissioning)
        {
            try
            {

                // Opened non-modally, carrying only the built message list.
                var param = new NotificationInfoViewModel.Parameter(false)
                {
                    NotificationList = GetNotificationList(commissioning)
                };

                ShowViewModel<NotificationInfoViewModel>(param);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OpenNotificationStatus), ex);
                // The dialog task is not awaited, so the method returns before the dialog closes.
                _userDialogs.ShowErrorDialogAsync(ex.Message);
            }
        }

        /// <summary>
        /// Error names come first, then the presentation mode message, then the motion test
        /// message. A record with two errors and presentation mode on yields three entries. A null
        /// record yields an empty list.
        /// </summary>
        private List<string> GetNotificationList(Models.App.Commissioning commissioning)
        {
            try
            {
                var result = new List<string>();

                if (commissioning != null)
                {
                    foreach (var item in ReportUtilities.GetErrorNameAsStrings(commissioning.ControllerErrors))
                    {
                        result.Add(item);
                    }

                    if (commissioning.PresentationMode)
                    {
                        result.Add(AppResources.NotificationPresentationModeMessage);
                    }

                    if (commissioning.IsInPirTestMode)
                    {
                        result.Add(AppResources.MotionDetectionTestActive);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(GetNotificationList), ex);
                throw;
            }
        }

        private void OpenConfiguration(Models.App.Commissioning commissioning)
        {
            try
            {
                // The stored configuration is shown read-only, so the record cannot be edited from
                // here.
                var param = new ConfigurationBaseViewModel.Parameter(false) { Configuration = commissioning.Configuration, IsReadOnly = true };
                ShowViewModel<ConfigurationViewModel>(param);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OpenConfiguration), ex);
                throw;
            }
        }

        private void OpenControllerInfo(Models.App.Commissioning commissioning)
        {
            try
            {
                // Shows the controller info captured in the record, read-only.
                var param = new ControllerInfoViewModel.Parameter(false) { ControllerInfo = commissioning.ControllerInfo, IsReadOnly = true };
                ShowViewModel<ControllerInfoViewModel>(param);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OpenControllerInfo), ex);
                throw;
            }
        }

        protected override async Task RemoveItemFromDataStoreAsync(CommissioningViewModel item)
        {
            try
            {
                // Rethrown after logging so the base removal flow sees the failure.
                await _commissioningDataStore.RemoveAsync(item.Commissioning);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(RemoveItemFromDataStoreAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public ICommand ResetFilterCommand => _resetFilterCommand ?? (_resetFilterCommand = new Command(ResetFilterAsync));

        /// <summary>
        /// Runs synchronously: it clears the shared filter in place, then reloads and updates
        /// IsFilterSet.
        /// </summary>
        private void ResetFilterAsync()
        {
            try
            {
                _filter.Reset();
                RefreshCommissionings();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(ResetFilterAsync), ex);
                throw;
            }
        }

        /// <summary>
        /// Reads _filter directly, so this needs Start to have run first. It is false whenever the
        /// filter UI is hidden, even if the filter is set.
        /// </summary>
        public bool IsFilterSet => _filter.IsSet && ShowFilterUi;

        /// <summary>
        /// Without a Parameter this is false, but a Parameter defaults IsSelectable to true.
        /// </summary>
        public bool IsSelectable => (ClassParameter as Parameter)?.IsSelectable ?? false; 

        public class Parameter : BaseViewModelParameter
        {
            public bool IsSelectable { get; set; } = true;

            public Parameter(bool isModal) : base(isModal)
            {
            }

            /// <summary>
            /// When true, Start hides the filter UI, and the ControllerInfo action closes this page
            /// instead of opening controller info.
            /// </summary>
            public bool IsCalledFromControllerInfo { get; set; }
        }
    }
}
