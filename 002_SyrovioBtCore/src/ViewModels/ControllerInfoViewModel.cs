/*
 * Lets the user view a controller's details, rename it and edit its description, set its GPS
 * position, open its commissionings, and reset it to factory defaults. The ControllerInfo arrives
 * through Parameter and is edited in place. Start must run before editing, because it snapshots
 * the name and description that HasChanges compares against. Edits stay in this view model until
 * OnSave copies them onto the shared ControllerInfo and calls the caller's OnOk. Opening
 * commissionings swaps a filter for this controller only into MemoryCache. Resumed puts the
 * previous filter back and then refreshes the commissioning count.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class ControllerInfoViewModel : ConnectionBaseViewModel
    {
        private readonly ICommissioningDataStore _commissioningsDataStore;
        private readonly ILocationService _locationService;
        private readonly IConnectivity _connectivity;
        private string _name;
        private string _description;
        /// <summary>
        /// Holds the filter that was in MemoryCache before OnOpenCommissionings replaced it. It is
        /// null if nothing was cached, and in that case Resumed removes the entry instead of
        /// restoring one.
        /// </summary>
        private Filter _oldFilter;
        /// <summary>
        /// Only OnOpenCommissionings sets this, so Resumed removes the cache entry only when this
        /// view model overwrote it. Resumed clears it each time it runs.
        /// </summary>
        private bool _filterChanged;

        public ControllerInfoViewModel(ICommissioningDataStore commissioningsDataStore, ILocationService locationService, IConnectivity connectivity)
        {
            _commissioningsDataStore = commissioningsDataStore;
            _locationService = locationService;
            _connectivity = connectivity;
            Title = AppResources.ControllerInfo;

            // The reset command is created once and stored. The other commands build a new Command
            // each time their property is read.
            ResetSystemToFactoryDefaultCommand = new Command(ResetSystemToFactoryDefault);
        }

        /// <summary>
        /// Asks twice before resetting, and declining either dialog ends without touching
        /// ActiveController. A failed reset shows the exception message and is tracked as a
        /// warning. It is not rethrown, because an exception leaving this async void method could
        /// not be caught by the command.
        /// </summary>
        private async void ResetSystemToFactoryDefault()
        {
            if (await UserDialogs.ConfirmAsync(AppResources.ResetToFNConfirm1, string.Empty, AppResources.Yes, AppResources.No))
            {
                if (await UserDialogs.ConfirmAsync(AppResources.ResetToFNConfirm2, string.Empty, AppResources.Ok, AppResources.Cancel))
                {
                    try
                    {
                        await ActiveController.ResetControllerToFactoryDefaults();

                        await UserDialogs.AlertAsync(AppResources.ResetToFNFinalAlert);
                    }
                    catch (Exception e)
                    {
                        await UserDialogs.ShowErrorDialogAsync(e.Message);
                        Track.TrackWarning(e, GetType().Name);
                    }
                }
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Compares against the raw incoming text. An equal value skips sanitising and only
                // re-raises IsSaveButtonVisible.
                if (value == _name)
                {
                    RaisePropertyChanged(nameof(IsSaveButtonVisible));
                    return;
                }

                _name = value.GetOnlyAsciiSupportedString()
                             .TrimStart();

                // The limit drops from 16 to 11 characters when the name contains extended ASCII.
                // Example: "Pump Station North 1" is 20 characters; if sanitising leaves it
                // unchanged and it has no extended characters, it becomes "Pump Station Nor".
                // Raising Name afterwards pushes the shortened text back to the bound entry.
                var maxNameLength = _name.ContainsAsciiExtended() ? 11 : 16;
                if (_name.Length > maxNameLength)
                    _name = _name.Substring(0, maxNameLength);

                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsSaveButtonVisible));

                // IsNameValid rejects names that are blank or end with a space. TrimStart has
                // already removed any leading spaces.
                RaisePropertyChanged(nameof(IsNameValid));
            }
        }

        public bool IsConfigApp => Syrovio.IsAdminApp;

        /// <summary>
        /// The reset button appears only in the admin app and only for controllers that support
        /// grouping.
        /// </summary>
        public bool IsResetToFactoryDefaultButtonVisible => ActiveController.IsGroupingSupported && IsConfigApp;

        public string Description
        {
            get => _description;
            set
            {
                if (value == _description)
                {
                    RaisePropertyChanged(nameof(IsSaveButtonVisible));
                    return;
                }

                _description = value.GetOnlyAsciiSupportedString()
                                    .TrimStart();

                // Descriptions are cut to 64 characters, with no extended-ASCII rule. Description
                // here reads the _description just assigned.
                if (_description.Length > 64)
                    _description = Description.Substring(0, 64);

                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(IsSaveButtonVisible));
            }
        }

        /// <summary>
        /// This property and the ones below read through ClassParameter cast to Parameter. They
        /// only work once ClassParameter holds a Parameter; any other type makes the cast throw.
        /// </summary>
        public ControllerInfo ControllerInfo => ((Parameter) ClassParameter).ControllerInfo;

        public ControllerTypes ControllerType => ControllerInfo.Type;

        public string FwVersion => ControllerInfo.FwVersion;

        public string HwVersion => ControllerInfo.HwVersion;

        public string UserPassword => ControllerInfo.UserPassword;

        public string AdminPassword => ControllerInfo.AdminPassword;

        public bool IsReadOnly => ((Parameter) ClassParameter).IsReadOnly;

        public bool IsNameValid => !string.IsNullOrWhiteSpace(Name) && !Name.StartsWith(" ") && !Name.EndsWith(" ");

        public string CommissioningsCount { get; private set; }

        public string OriginalDeviceName { get; private set; }

        public string OriginalDeviceDescription { get; private set; }

        /// <summary>
        /// Compares against the snapshots taken in Start. Renaming to "Pump 2" and then back to the
        /// original name makes this false again.
        /// </summary>
        public bool HasChanges => OriginalDeviceDescription != Description || OriginalDeviceName != Name;

        /// <summary>
        /// A read-only view never shows the save button, whatever was edited.
        /// </summary>
        public bool IsSaveButtonVisible => SaveCommand != null && HasChanges && !IsReadOnly;

        public System.Windows.Input.ICommand SaveCommand => new Command(OnSave);

        public System.Windows.Input.ICommand OpenCommissioningsCommand => new Command(OnOpenCommissionings);

        public System.Windows.Input.ICommand ResetSystemToFactoryDefaultCommand { get; set; }

        private void OnSave()
        {
            // CanSave also requires IsNameValid. A changed name that is blank or ends with a space
            // therefore gets the mandatory-fields alert instead of being saved.
            if (CanSave())
            {
                // The user app writes UserName and leaves Name untouched. This matches Start,
                // which shows UserName when it is set.
                if (Syrovio.IsUserApp)
                    ControllerInfo.UserName = Name;
                else
                    ControllerInfo.Name = Name;

                ControllerInfo.Description = Description;

                // Close runs before OnOk, so the caller's callback runs after this view is gone
                // and sees the updated ControllerInfo.
                Close();
                ((Parameter) ClassParameter)?.OnOk?.Invoke();
            }
            else
            {
                UserDialogs.Alert(AppResources.MandatoryFieldsError);
            }
        }

        private bool CanSave()
        {
            return IsSaveButtonVisible && IsNameValid;
        }

        private void OnOpenCommissionings()
        {
            const string filterCacheKey = "CommissioningFilterCacheKey";

            // Keeps any filter the commissionings list already had, so Resumed can restore it
            // after this controller-only filter has been used.
            if (MemoryCache.ContainsKey(filterCacheKey))
                _oldFilter = MemoryCache[filterCacheKey] as Filter;

            _filterChanged = true;
            MemoryCache[filterCacheKey] = new Filter
            {
                ControllerIds = new List<Guid> { ControllerInfo.Id }
            };

            // IsCalledFromControllerInfo marks that the list was opened from this screen with the
            // temporary filter in place.
            var commissioningListViewModelParams = new CommissioningsListViewModel.Parameter(false) { IsCalledFromControllerInfo = true };
            ShowViewModel<CommissioningsListViewModel>(commissioningListViewModelParams);
        }

        /// <summary>
        /// Always false, so anything bound to it stays hidden.
        /// </summary>
        public bool ShowAddLocation => false;

        public System.Windows.Input.ICommand UpdateLocationCommand => new Command(UpdateLocationAsync);

        /// <summary>
        /// Shows a toast and stops when location is unavailable. The progress dialog's cancel
        /// button cancels the token passed to GetLocationAsync, and leaving the using block closes
        /// the dialog whether or not the lookup throws. Coordinates are written and shown first.
        /// The street address replaces them only when the device is connected and
        /// UpdateStreetAddressAsync returns true, so offline the raw coordinates stay on screen.
        /// </summary>
        private async void UpdateLocationAsync()
        {
            if (!_locationService.IsLocationAvailable)
            {
                UserDialogs.Toast(AppResources.LocationPermission);
                return;
            }

            try
            {
                var cancelSource = new CancellationTokenSource();
                var config = new ProgressDialogConfig
                {
                    AutoShow = true,
                    CancelText = AppResources.Cancel,
                    IsDeterministic = false,
                    MaskType = MaskType.Clear,
                    Title = AppResources.FindingLocation,
                    OnCancel = cancelSource.Cancel
                };

                using (UserDialogs.Progress(config))
                {
                    var location = await _locationService.GetLocationAsync(cancelSource.Token);

                    var controllerInfo = ControllerInfo;

                    controllerInfo.Latitude = location.Latitude;
                    controllerInfo.Longitude = location.Longitude;

                    await this.RaisePropertyChanged(nameof(Location));

                    var performStreet = _connectivity.IsConnected;

                    if (performStreet)
                    {
                        // performStreet is reused: first it means connected, then it means the
                        // address lookup succeeded.
                        performStreet = await _locationService.UpdateStreetAddressAsync(location);
                    }

                    if (performStreet)
                    {
                        controllerInfo.StreetAddress = location.StreetAddress;
                        await this.RaisePropertyChanged(nameof(Location));
                    }
                }
            }
            catch (Exception e)
            {
                await UserDialogs.ShowErrorDialogAsync(e.Message);
                Track.TrackWarning(e, GetType().Name);
            }
        }

        //  ControllerInfo has no notification available for this read-only property.
        public string Location
        {
            // Falls back in order: placeholder text when there are no coordinates, then a stored
            // street address, then latitude and longitude separated by three spaces.
            get
            {
                var info = ControllerInfo;
                var location = info.Location;

                if (location == null)
                    return AppResources.NotGpsCoordinates;

                if (!string.IsNullOrEmpty(info.StreetAddress))
                    return info.StreetAddress;

                return location.HumanReadableLatitude + "   " + location.HumanReadableLongitude;
            }
        }

        /// <summary>
        /// Writes the backing fields directly instead of going through the setters. This way the
        /// stored values are not trimmed or truncated and no change events fire. In the user app, a
        /// controller with no UserName shows its Name.
        /// </summary>
        public override void Start()
        {
            base.Start();

            var controllerInfo = ControllerInfo;

            if (Syrovio.IsUserApp)
            {
                OriginalDeviceName = string.IsNullOrEmpty(controllerInfo.UserName) ? controllerInfo.Name : controllerInfo.UserName;
            }
            else
            {
                OriginalDeviceName = controllerInfo.Name;
            }

            _name = OriginalDeviceName;
            OriginalDeviceDescription = controllerInfo.Description;
            _description = OriginalDeviceDescription;
        }

        /// <summary>
        /// Restores the filter saved by OnOpenCommissionings, or removes the entry if there was
        /// none, so other screens do not keep the controller-only filter. It then recounts this
        /// controller's commissionings. A failure there is only tracked, leaving the previous count
        /// on screen.
        /// </summary>
        public override async void Resumed()
        {
            base.Resumed();

            if (_oldFilter != null)
                MemoryCache["CommissioningFilterCacheKey"] = _oldFilter;
            else if (_filterChanged)
                MemoryCache.Remove("CommissioningFilterCacheKey");
            _filterChanged = false;

            try
            {
                var filter = new Filter { ControllerIds = new List<Guid> { ControllerInfo.Id } };

                var count = await _commissioningsDataStore.CountFilteredCommissioningsAsync(filter);
                CommissioningsCount = count.ToString();
                await this.RaisePropertyChanged(nameof(CommissioningsCount));
            }
            catch (Exception ex)
            {
                Track.TrackError(ex);
            }
        }

           /// <summary>
           /// Navigation argument. ControllerInfo is the object edited in place, OnOk runs after a
           /// successful save, and IsReadOnly hides the save button.
           /// </summary>
           public class Parameter : BaseViewModelParameter
           {
               public Parameter(bool isModal)
                     : base(isModal)
               {
               }

               public ControllerInfo ControllerInfo { get; set; }

               public Action OnOk { get; set; }

               public string Title { get; set; }

               public bool IsReadOnly { get; set; }
           }
    }
}
