/*
 * Details screen for one controller, whose controller info arrives through the navigation
 * parameter. The name and description can be edited and written back into that info object, and a
 * caller callback then runs. It also refreshes the GPS position and street address, and counts the
 * commissionings recorded for the controller. To open the commissionings list, it temporarily
 * replaces a shared cached filter with one for this controller, and Resumed puts the earlier
 * filter back when the user returns. Start must run first, because it copies the original name and
 * description that HasChanges compares against.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using Common;
    using ControllerCommunication;
    using ControllerCommunication.Controller;
    using Contracts;
    using Contracts.Persistence;
    using Core.Common.Contracts;
    using Extensions;
    using Models.App;
    using Resources;
    using Utils;
    using Plugin.Connectivity.Abstractions;
    using global::Xamarin.Forms;

    [Permission(AppType.Control)]
    public class ControllerInfoViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// The name is cut to at most 16 characters and the description to at most 64.
        /// </summary>
        private const int MaxNameSize = 16;
        private const int MaxDescriptionSize = 64;

        private readonly ICommissioningDataStore _commissioningsDataStore;
        private readonly ILocationService _locationService;
        private readonly IConnectivity _connectivity;
        private readonly IUserDialogs _userDialogs;
        private string _name;
        private string _description;
        private Filter _oldFilter;
        private Filter _controllerFilter;

        public ControllerInfoViewModel(
            ICommissioningDataStore commissioningsDataStore, 
            ILocationService locationService,
            IConnectivity connectivity,
            IUserDialogs userDialogs)
        {
            this._commissioningsDataStore = commissioningsDataStore;
            this._locationService = locationService;
            this._connectivity = connectivity;
            this._userDialogs = userDialogs;
            this.Title = AppResources.ControllerInfo;
        }

        public string Name
        {
            get { return this._name; }
            set
            {
                // An unchanged value only refreshes save-button visibility.
                if (value == this._name)
                {
                    this.RaisePropertyChanged(nameof(this.IsSaveButtonVisible));
                    return;
                }

                // The value is filtered to supported ASCII and its leading whitespace is trimmed
                // before it is cut to length; for example, a 20-character input keeps its first 16
                // characters. Trailing spaces are kept, so IsNameValid can still reject them.
                this._name = Core.Utils.Utils.GetOnlyAsciiSuportedString(value).TrimStart();
                if (this._name.Length > MaxNameSize)
                {
                    this._name = this._name.Substring(0, MaxNameSize);
                }

                this.RaisePropertyChanged(nameof(this.Name));
                this.RaisePropertyChanged(nameof(this.IsSaveButtonVisible));
                this.RaisePropertyChanged(nameof(this.IsNameValid));
            }
        }

        public bool IsConfigApp => Syrovio.IsAdminApp;

        public string Description
        {
            get { return this._description; }
            set
            {
                if (value == this._description)
                {
                    this.RaisePropertyChanged(nameof(this.IsSaveButtonVisible));
                    return;
                }

                this._description = Core.Utils.Utils.GetOnlyAsciiSuportedString(value).TrimStart();
                if (this._description.Length > MaxDescriptionSize)
                {
                    this._description = this.Description.Substring(0, MaxDescriptionSize);
                }

                this.RaisePropertyChanged(nameof(this.Description));
                this.RaisePropertyChanged(nameof(this.IsSaveButtonVisible));
            }
        }

        /// <summary>
        /// This assumes the class parameter is this screen's own Parameter type.
        /// </summary>
        public ControllerInfo ControllerInfo => ((Parameter)this.ClassParameter).ControllerInfo;

        public ControllerType ControllerType => this.ControllerInfo.Type;

        public string FwVersion => this.ControllerInfo.FwVersion;

        public string HwVersion => this.ControllerInfo.HwVersion;

        public string UserPassword => this.ControllerInfo.UserPassword;

        public string AdminPassword => this.ControllerInfo.AdminPassword;

        public bool IsReadOnly => ((Parameter)this.ClassParameter).IsReadOnly;

        /// <summary>
        /// Empty names, all-blank names and names with a leading or trailing space are invalid.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrWhiteSpace(this.Name)
                                       && !this.Name.StartsWith(" ")
                                       && !this.Name.EndsWith(" ");

        public string CommissioningsCount { get; private set; }

        public string OriginalDeviceName { get; private set; }

        public string OriginalDeviceDescription { get; private set; }

        /// <summary>
        /// The current values are compared with the ones captured in Start.
        /// </summary>
        public bool HasChanges => this.OriginalDeviceDescription != this.Description
                                  || this.OriginalDeviceName != this.Name;

        public bool IsSaveButtonVisible => this.SaveCommand != null && this.HasChanges && !this.IsReadOnly;

        public ICommand SaveCommand
        {
            get
              {
                return new Command(this.OnSave);
              }
        }
       
        public ICommand OpenCommissioningsCommand
        {
            get
            {
                return new Command(this.OnOpenCommissionings);
            }
        }

        private void OnSave()
        {
            // Save requires both unsaved changes on an editable screen and a valid name; if either
            // is missing, the mandatory-fields alert is shown.
            if (this.CanSave())
            {
                // The user app writes its own user name, so the controller's own name stays as it
                // was; other apps write the name directly.
                if (Syrovio.IsUserApp)
                {
                    this.ControllerInfo.UserName = this.Name;
                }
                else
                {
                    this.ControllerInfo.Name = this.Name;
                }

                this.ControllerInfo.Description = this.Description;
                // This screen closes first, and then the caller's OK callback runs.
                this.Close(); 
                ((Parameter)this.ClassParameter)?.OnOk?.Invoke();
            }
            else
            {
                this._userDialogs.Alert(AppResources.MandatoryFieldsError);
            }
        }

        private bool CanSave()
        {
            return this.IsSaveButtonVisible && this.IsNameValid;
        }

        private void OnOpenCommissionings()
        {
            var filterCacheKey = "CommissioningFilterCacheKey";
            
            // Any filter already cached is kept so that Resumed can restore it after the
            // commissionings list closes.
            if (MemoryCache.ContainsKey(filterCacheKey))
            {
                this._oldFilter = MemoryCache[filterCacheKey] as Filter;
            }

            var filter = new Filter
            {
                ControllerIds = new List<Guid>
                {
                    this.ControllerInfo.Id
                }
            };
            // The cache entry is swapped for a filter on this controller's id, and that same
            // object is remembered so Resumed can recognise it by reference.
            MemoryCache[filterCacheKey] = filter;
            this._controllerFilter = filter;

            var parameter = new CommissioningsListViewModel.Parameter(false)
            {
                IsCalledFromControllerInfo = true
            };

            this.ShowViewModel<CommissioningsListViewModel>(parameter);
        }

        public bool ShowAddLocation => false;

        public ICommand UpdateLocationCommand
        {
            get
            {
                return new Command(this.UpdateLocationAsync);
            }
        }

        private async void UpdateLocationAsync()
        {
            // Without location access, a toast is shown and the controller info is left unchanged.
            if (!this._locationService.IsLocationAvailable)
            {
                this._userDialogs.Toast(AppResources.LocationPermission);
                return;
            }

            try
            {
                using (var dialogCancelSource = new System.Threading.CancellationTokenSource())
                {
                    var progressDialogConfing = new ProgressDialogConfig
                    {
                        AutoShow = true,
                        CancelText = AppResources.Cancel,
                        IsDeterministic = false,
                        MaskType = MaskType.None,
                        Title = AppResources.FindingLocation,
                        OnCancel = dialogCancelSource.Cancel
                    };

                    using (this._userDialogs.Progress(progressDialogConfing))
                    {
                        var newLocation = await this._locationService.GetLocationAsync(dialogCancelSource.Token);
                        var ctrlInfo = this.ControllerInfo;
                        // The coordinates are stored and shown right away, before any address
                        // lookup.
                        ctrlInfo.Latitude = newLocation.Latitude;
                        ctrlInfo.Longitude = newLocation.Longitude;
                        this.RaisePropertyChanged(nameof(this.Location));
                        
                        // The street address is looked up only when a network connection exists,
                        // and it is stored only if the lookup reports success.
                        if (this._connectivity.IsConnected)
                        {
                            var result = await this._locationService.UpdateStreetAddressAsync(newLocation);
                            if (result)
                            {
                                ctrlInfo.StreetAddress = newLocation.StreetAddress;
                                this.RaisePropertyChanged(nameof(this.Location));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                await this._userDialogs.ShowErrorDialogAsync(e.Message, 2000);
                Track.TrackWarning(e, this.GetType().Name, nameof(this.UpdateLocationAsync));
            }
        }

        public string Location
        {
            get
            {
                var controllerInfo = this.ControllerInfo;
                var location = controllerInfo.Location;

                // Missing coordinates give a fixed text. Otherwise a known street address is
                // preferred, and latitude and longitude are shown only as a fallback.
                if (location == null)
                {
                    return AppResources.NotGpsCoordinates;
                }

                if (!string.IsNullOrEmpty(controllerInfo.StreetAddress))
                {
                    return controllerInfo.StreetAddress;
                }

                return $"{location.HumanReadableLatitude}   {location.HumanReadableLongitude}";

            }
        }
        
        public override void Start()
        {
            base.Start();

            var controlInfo = this.ControllerInfo;

            if (Syrovio.IsUserApp)
            {
                // In the user app, the user-given name is shown and falls back to the controller
                // name when empty.
                this.OriginalDeviceName = string.IsNullOrEmpty(controlInfo.UserName) ? controlInfo.Name : controlInfo.UserName;
            }
            else
            {
                this.OriginalDeviceName = controlInfo.Name;
            }

            // The backing fields are set directly, so the setter's filtering and change
            // notifications are skipped, and HasChanges starts out false.
            this._name = this.OriginalDeviceName;
            this.OriginalDeviceDescription = controlInfo.Description;
            this._description = this.OriginalDeviceDescription;
        }


        public override async void Resumed()
        {
            base.Resumed();
            
            // If a filter was cached before the list opened, it is restored. If not, the cache
            // entry is removed, but only when it still holds this screen's own filter object and
            // not one set by someone else.
            if (this._oldFilter!=null)
            {
                MemoryCache["CommissioningFilterCacheKey"] = this._oldFilter;
            }
            else if (this._controllerFilter != null
                     && MemoryCache.ContainsKey("CommissioningFilterCacheKey")
                     && ReferenceEquals(MemoryCache["CommissioningFilterCacheKey"], this._controllerFilter))
            {
                MemoryCache.Remove("CommissioningFilterCacheKey");
            }

            // Both fields are cleared so that a later resume without opening the list leaves the
            // cache untouched.
            this._oldFilter = null;
            this._controllerFilter = null;

            try
            {
                // The count is taken again on every resume, so commissionings added while the list
                // was open show up. Failures are only tracked, and the last count stays in place.
                var filter = new Filter
                {
                    ControllerIds = new List<Guid>
                    {
                        this.ControllerInfo.Id
                    }
                };
                var count = await this._commissioningsDataStore.CountFilteredCommissioningsAsync(filter);
                var commissioningsCountString = count.ToString();

                this.CommissioningsCount = commissioningsCountString;
                this.RaisePropertyChanged(nameof(this.CommissioningsCount));
            }
            catch (Exception e)
            {
                Track.TrackError(e, nameof(ControllerInfoViewModel), nameof(this.Resumed));
            }
        }

        /// <summary>
        /// Navigation input. It carries the controller info object that gets edited in place, the
        /// OK callback, and the read-only flag.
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
