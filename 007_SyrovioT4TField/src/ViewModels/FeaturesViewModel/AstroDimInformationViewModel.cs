/*
 * Presents an astro-dimming feature's settings as three pickers plus read-only location fields.
 * The constructor copies enabled and lock state, creates empty label collections, fills each
 * picker from a key/label list in ConstantListValues, and then subscribes to astro-mode messages.
 * Each picker's selected index maps into its key/label list, and the chosen key is written
 * straight into the feature. Location data is filled by a task that is not awaited. Because
 * IsGPSLocation is false at that point, that task copies the feature's stored location into
 * LocationSelected. Cleanup must be called to dispose the message subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using MvvmCross.Commands;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.Resources;
using Syrovio.T4TField.ViewModels.Helper;
using Syrovio.T4TField.Views.Helper.Converters;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.LocationService.Contracts;
using static Syrovio.TFTBackend.LocationService.EcgLocation;
using Plugin.Geolocator.Abstractions;

namespace Syrovio.T4TField.ViewModels.FeaturesViewModel
{
    /// <summary>
    /// AstroDim Information ViewModel
    /// </summary>
    public class AstroDimInformationViewModel : BaseFeatureViewModel
    {
        /// <summary>
        /// Key/label pairs behind the switch-on picker. Picker index i refers to
        /// SwitchOnRangeList[i], so the label collection must be filled in the same order as this
        /// list.
        /// </summary>
        private List<KeyValuePair<decimal, string>> SwitchOnRangeList;
        private List<KeyValuePair<decimal, string>> SwitchOffRangeList;
        /// <summary>
        /// Integer-keyed pairs for the astro-dim picker, where the switch-on and switch-off lists
        /// use decimal keys.
        /// </summary>
        private List<KeyValuePair<int, string>> AstroFadeTimeList;

        /// <summary>
        /// The feature being edited. Picker and location setters write into it immediately, with no
        /// separate save step.
        /// </summary>
        private IAstroDimFeature _astroDimFeature;

        private ILocationService _locationService;
        /// <summary>
        /// Kept so UnsubscribeToMessages can dispose it and end the mode subscription.
        /// </summary>
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _astroModeToken;

        private string switchOnFadeTimeValue;
        private ObservableCollection<string> switchOnFadeTimeListValues;
        private int switchOnSelectedIndex;

        private string astroDimFadeTimeValue;
        private ObservableCollection<string> astroDimFadeTimeListValues;
        private int astroDimSelectedIndex;

        private string switchOffValue;
        private ObservableCollection<string> switchOffFadeTimeListValues;
        private int switchOffSelectedIndex;

        private bool switchOffEnabled;

        /// <summary>
        /// Raw flag behind IsLocationEnabled. Assigning it directly raises no PropertyChanged and
        /// skips the IsEditable check that the IsLocationEnabled getter adds.
        /// </summary>
        public bool isLocationEnabled { get; set; } = true;
        private Location locationSelected;
        /// <summary>
        /// The four location strings show the searching text until CreateGeoLocationValues or
        /// UpdateLocationInfo replaces them.
        /// </summary>
        private string utcZone = AppResources.F_Searching;
        private string location = AppResources.F_Searching;
        private string latitude = AppResources.F_Searching;
        private string longitude = AppResources.F_Searching;

        /// <summary>
        /// Contructor for viewmodel.
        /// </summary>
        /// <param name="astroDimFeature"></param>
        /// <param name="locationService"></param>
        /// <param name="keyService"></param>
        public AstroDimInformationViewModel(IAstroDimFeature astroDimFeature, ILocationService locationService, IKeyService keyService) : base(keyService)
        {
            Title = AppResources.F_NavigationDimming;
            _astroDimFeature = astroDimFeature;
            _locationService = locationService;
            // Copied once at construction. Later changes to the feature's Info are not reflected
            // here.
            IsEnabled = astroDimFeature.Info.IsEnabled;
            Lock = astroDimFeature.Info.Lock;

            // create Pickerelments
            SwitchOnFadeTimeListValues = new ObservableCollection<string>();
            // The collections must exist before FillGuiFields, because the Create methods add to
            // them rather than replacing them.
            SwitchOffFadeTimeListValues = new ObservableCollection<string>();
            AstroDimFadeTimeListValues = new ObservableCollection<string>();
            // Set before FillGuiFields, so the background location step reads false and takes the
            // stored-location branch.
            IsGPSLocation = false;

            // The pickers are filled before subscribing, so a mode event published during
            // construction is not handled.
            FillGuiFields();
            SubscribeToMessages();
        }

        /// <summary>
        /// subscribes to Messages
        /// </summary>
        private void SubscribeToMessages()
        {
            // OnChangeAstroDimMode runs for every SelectedAstroModeEvent until the token is
            // disposed.
            _astroModeToken = _messenger.Subscribe<SelectedAstroModeEvent>(OnChangeAstroDimMode);
        }

        /// <summary>
        /// unsubscribes to Messages
        /// </summary>
        private void UnsubscribeToMessages()
        {
            _astroModeToken.Dispose();
        }

        public override Task Cleanup()
        {
            // Ends the mode subscription first, so the handler no longer touches this view model
            // once it is done.
            UnsubscribeToMessages();
            return base.Cleanup();
        }

        /// <summary>
        /// fills all gui fields
        /// </summary>
        private void FillGuiFields()
        {
            // Started on a task and not awaited, so the location properties can change after the
            // constructor has returned.
            Task.Factory.StartNew(() => CreateGeoLocationValues());
            CreateSwitchOnFadeTimeValues();
            CreateSwitchOffFadeTimeValues();
            CreateAstroDimFadeTimeValues();
        }

        #region SwitchOnTime

        /// <summary>
        /// Get Or Sets the SwitchOnFadeTimeValue
        /// </summary>
        public string SwitchOnFadeTimeValue
        {
            get { return switchOnFadeTimeValue; }
            set
            {
                switchOnFadeTimeValue = value;
                RaisePropertyChanged(nameof(SwitchOnFadeTimeValue));
            }
        }

        /// <summary>
        /// Get Or Sets the SwitchOnFadeTime List Values
        /// </summary>
        public ObservableCollection<string> SwitchOnFadeTimeListValues
        {
            get { return switchOnFadeTimeListValues; }
            set
            {
                switchOnFadeTimeListValues = value;
                RaisePropertyChanged(nameof(SwitchOnFadeTimeListValues));
            }
        }

        /// <summary>
        /// Get OR Sets the SwitchOnFadeTime SelectedIndex
        /// </summary>
        public int SwitchOnSelectedIndex
        {
            get { return switchOnSelectedIndex; }
            set
            {
                if (value == -1)
                    return;

                // An index of -1 means no selection and is ignored, so the stored index and the
                // feature value stay as they were.
                switchOnSelectedIndex = value;

                // Only indexes below Count are applied. The decimal key is cast to int, which
                // truncates: a key of 2.5 would write 2 to the feature.
                if (switchOnSelectedIndex < SwitchOnRangeList.Count)
                {
                    KeyValuePair<decimal, string> current = SwitchOnRangeList[this.switchOnSelectedIndex];
                    _astroDimFeature.SwitchOnFadeTime = (int)current.Key;
                }
            }
        }

        /// <summary>
        /// gets the Switch On Time values.
        /// </summary>
        private void CreateSwitchOnFadeTimeValues()
        {
            // The labels are added in list order, so picker index and list index line up.
            SwitchOnRangeList = ConstantListValues.Instance.AstroDimSwitchOnRangeValues();
            foreach (KeyValuePair<decimal, string> kvp in SwitchOnRangeList)
            {
                SwitchOnFadeTimeListValues.Add(kvp.Value);
            }
            // The feature's int is widened to decimal for the comparison, and 5 equals a key of
            // 5.0m. If no key matches, Find returns a default pair whose Value is null, so the
            // displayed text is null.
            SwitchOnFadeTimeValue = SwitchOnRangeList.Find((x) => { return x.Key == (decimal)_astroDimFeature.SwitchOnFadeTime; }).Value;
            // The titles are plain auto-properties with no change notification, so they are set
            // here during construction, before any binding reads them.
            SwitchOnTitle = AppResources.F_SelectSwitchOnFadeTime;
        }

        #endregion SwitchOnTime

        #region AstroDim Time

        /// <summary>
        /// Get Or Sets the AstroDimFadeTimeValue
        /// </summary>
        public string AstroDimFadeTimeValue
        {
            get { return astroDimFadeTimeValue; }
            set
            {
                astroDimFadeTimeValue = value;
                RaisePropertyChanged(nameof(AstroDimFadeTimeValue));
            }
        }

        /// <summary>
        /// Get Or Sets the AstroDimFadeTime List Values
        /// </summary>
        public ObservableCollection<string> AstroDimFadeTimeListValues
        {
            get { return astroDimFadeTimeListValues; }
            set
            {
                astroDimFadeTimeListValues = value;
                RaisePropertyChanged(nameof(AstroDimFadeTimeListValues));
            }
        }

        /// <summary>
        /// Get OR Sets the AstroDimFadeTime SelectedIndex
        /// </summary>
        public int AstroDimSelectedIndex
        {
            get { return astroDimSelectedIndex; }
            set
            {
                if (value == -1)
                    return;

                // The index is stored even when it falls outside the list, but only an in-range
                // index changes the feature.
                astroDimSelectedIndex = value;

                if (astroDimSelectedIndex < AstroFadeTimeList.Count)
                {
                    KeyValuePair<int, string> current = AstroFadeTimeList[this.astroDimSelectedIndex];
                    // The int key widens to long without loss. The event is published after the
                    // feature is updated, so subscribers read the new fade time.
                    _astroDimFeature.AstroDimFadeTime = (long)current.Key;
                    _messenger.Publish(new ChangedAstroDimFadeTimeEvent(this));
                }
            }
        }

        /// <summary>
        /// gets the AstroDimFadeTime values.
        /// </summary>
        private void CreateAstroDimFadeTimeValues()
        {
            AstroFadeTimeList = ConstantListValues.Instance.AstroDimRangeValues();
            foreach (KeyValuePair<int, string> kvp in AstroFadeTimeList)
            {
                AstroDimFadeTimeListValues.Add(kvp.Value);
            }
            // The int key is promoted to long to compare with the feature value. An unmatched
            // value yields null text.
            AstroDimFadeTimeValue = AstroFadeTimeList.Find((x) => { return x.Key == _astroDimFeature.AstroDimFadeTime; }).Value;
            AstroDimTitle = AppResources.F_SelectAstroDimFadeTime;
        }

        #endregion AstroDim Time

        #region SwitchOffTime

        /// <summary>
        /// Get Or Sets the SwitchOffFadeTimeValue
        /// </summary>
        public string SwitchOffFadeTimeValue
        {
            get { return switchOffValue; }
            set
            {
                switchOffValue = value;
                RaisePropertyChanged(nameof(SwitchOffFadeTimeValue));
            }
        }

        /// <summary>
        /// Get Or Sets the SwitchOffFadeTime List Values
        /// </summary>
        public ObservableCollection<string> SwitchOffFadeTimeListValues
        {
            get { return switchOffFadeTimeListValues; }
            set
            {
                switchOffFadeTimeListValues = value;
                RaisePropertyChanged(nameof(SwitchOffFadeTimeListValues));
            }
        }

        /// <summary>
        /// Get OR Sets the SwitchOffFadeTime SelectedIndex
        /// </summary>
        public int SwitchOffSelectedIndex
        {
            get { return switchOffSelectedIndex; }
            set
            {
                if (value == -1)
                    return;

                switchOffSelectedIndex = value;

                if (switchOffSelectedIndex < SwitchOffRangeList.Count)
                {
                    KeyValuePair<decimal, string> current = SwitchOffRangeList[this.switchOffSelectedIndex];
                    // Same mapping as the switch-on picker: the decimal key is truncated to int
                    // before being written to the feature.
                    _astroDimFeature.SwitchOffFadeTime = (int)current.Key;
                }
            }
        }

        /// <summary>
        /// gets the Switch Off Time values.
        /// </summary>
        private void CreateSwitchOffFadeTimeValues()
        {
            SwitchOffRangeList = ConstantListValues.Instance.AstroDimSwitchOffRangeValues();
            foreach (KeyValuePair<decimal, string> kvp in SwitchOffRangeList)
            {
                SwitchOffFadeTimeListValues.Add(kvp.Value);
            }
            // The display text comes from the feature's current value. The selected index is not
            // set here.
            SwitchOffFadeTimeValue = SwitchOffRangeList.Find((x) => { return x.Key == (decimal)_astroDimFeature.SwitchOffFadeTime; }).Value;
            SwitchOffTitle = AppResources.F_SelectSwitchOffFadeTime;
        }

        #endregion SwitchOffTime

        /// <summary>
        /// Get or Sets the SwitchOnTitle
        /// </summary>
        public string SwitchOnTitle { get; set; }

        /// <summary>
        /// Get or Sets the SwitchOffTitle
        /// </summary>
        public string SwitchOffTitle { get; set; }

        /// <summary>
        /// Get or Sets the AstroDimTitle.
        /// </summary>
        public string AstroDimTitle { get; set; }

        /// <summary>
        /// Get or Sets if SwitchOff is enabled.
        /// </summary>
        public bool SwitchOffEnabled
        {
            // Reads true only when both the stored flag and IsEditable are true. Setting true on a
            // non-editable view model still reads false.
            get { return switchOffEnabled && IsEditable; }
            set
            {
                switchOffEnabled = value;
                RaisePropertyChanged(nameof(SwitchOffEnabled));
            }
        }

        /// <summary>
        /// Get or Sets the UTC Zone.
        /// </summary>
        public string UtcZone
        {
            get { return utcZone; }
            set
            {
                utcZone = value;
                RaisePropertyChanged(nameof(UtcZone));
            }
        }

        /// <summary>
        /// Get or Sets the Location.
        /// </summary>
        public string Location
        {
            get { return location; }
            set
            {
                location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// Gets a List of locations by offset.
        /// </summary>
        public IList<Location> LocationList
        {
            // Returns the statically imported Locations member of EcgLocation, so every instance
            // exposes the same list.
            get { return Locations; }
        }

        /// <summary>
        /// Enables the locationlst, when Astro mode day/night
        /// </summary>
        public bool IsLocationEnabled
        {
            get
            {
                // Combined with IsEditable in the same way as SwitchOffEnabled.
                return isLocationEnabled && IsEditable;
            }
            set
            {
                isLocationEnabled = value;
                RaisePropertyChanged(nameof(IsLocationEnabled));
            }
        }

        /// <summary>
        /// Gets or Sets the location selected by user
        /// </summary>
        public Location LocationSelected
        {
            get { return locationSelected; }
            set
            {
                // Only a different value does any work, so reassigning the current location raises
                // no event and no property change.
                if (locationSelected != value)
                {
                    Location selectedLocation = value;
                    // The feature is updated before the event is published, so subscribers see the
                    // new location.
                    _astroDimFeature.Location = selectedLocation;
                    // The event fires only when an existing selection is replaced. The first
                    // assignment from null, made by CreateGeoLocationValues, updates the feature
                    // and fields silently.
                    if (locationSelected != null)
                        _messenger.Publish(new SelectedAstroLocationEvent(this, selectedLocation));
                    locationSelected = selectedLocation;
                    RaisePropertyChanged(nameof(LocationSelected));

                    // UpdateLocationInfo reads members of LocationSelected, so the value assigned
                    // here must not be null.
                    UpdateLocationInfo();
                }
            }
        }

        /// <summary>
        /// Gets or Sets the Latitude of current location
        /// </summary>
        public string Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                RaisePropertyChanged(nameof(Latitude));
            }
        }

        /// <summary>
        /// Gets or Sets the Longitude of current location
        /// </summary>
        public string Longitude
        {
            get { return longitude; }
            set
            {
                longitude = value;
                RaisePropertyChanged(nameof(Longitude));
            }
        }

        /// <summary>
        /// Only this class can set it, and the constructor sets it to false.
        /// </summary>
        public bool IsGPSLocation { get; private set; }

        /// <summary>
        /// gets the current gps position.
        /// </summary>
        private async void CreateGeoLocationValues()
        {
            if (IsGPSLocation)
            {
                // read GPS location, when GPS enabled
                Position position = await _locationService.GetCurrentLocationAsync(10000, 5000);

                if (position != null)
                {
                    // set location
                    TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(position.Timestamp.LocalDateTime);

                    // set dataspace with values
                    Location = TimeZoneInfo.Local.DisplayName;
                    UtcZone = _locationService.GetTimeZoneUtcString(utcOffset);
                    // "0.000" rounds to three decimals using the current culture, so 48.13751
                    // becomes "48.138".
                    Latitude = position.Latitude.ToString("0.000");
                    Longitude = position.Longitude.ToString("0.000");
                }
                else
                {
                    // With no position, all four fields show the not-available text.
                    Location = AppResources.F_NotAvailable;
                    UtcZone = AppResources.F_NotAvailable;
                    Latitude = AppResources.F_NotAvailable;
                    Longitude = AppResources.F_NotAvailable;
                }
            }
            else
            {
                // set list with selected location
                LocationSelected = _astroDimFeature.Location;
            }
        }

        /// <summary>
        /// update the Location info depent on selected location.
        /// </summary>
        private void UpdateLocationInfo()
        {
            // The UTC text comes from the selected location's offset. Latitude and longitude use
            // default formatting, not the three-decimal format of the GPS branch.
            UtcZone = LocationSelected.GetUTCFromOffset(LocationSelected.Offset);
            Latitude = LocationSelected.LatitudeValue.ToString();
            Longitude = LocationSelected.LongitudeValue.ToString();
        }

        /// <summary>
        /// Handles the switch on dim mode command.
        /// </summary>
        /// <param name="ev"></param>
        private void OnChangeAstroDimMode(SelectedAstroModeEvent ev)
        {
            // In Off mode, only the displayed switch-off text is replaced, by the entry keyed 255
            // (null if there is no such key). SwitchOffSelectedIndex and the feature's
            // SwitchOffFadeTime are not changed.
            if (ev.Mode == AstroDimMode.Off)
            {
                // switch off help function off
                SwitchOffFadeTimeValue = SwitchOffRangeList.Find((l) => { return l.Key == 255; }).Value;
                // Disabling both the switch-off picker and the location list keeps them from being
                // edited while the mode is Off.
                SwitchOffEnabled = false;
                IsLocationEnabled = false;
            }
            else
            {
                // Any mode other than Off re-enables both controls, though each getter still also
                // requires IsEditable.
                IsLocationEnabled = true;
                SwitchOffEnabled = true;
            }
        }
    }
}
