/*
 * Exposes an astro-dim feature's three fade-time pickers and its location details to the UI, and
 * writes the user's choices back to the feature. Construction copies the feature's enabled and
 * lock state, fills each picker from ConstantListValues, and shows the entry whose key matches the
 * feature's current value. It then starts loading location details on a background task and
 * registers for astro-mode messages. Each index setter maps a picker position back to the same
 * position in its range list, so the display collection and the range list must stay in the same
 * order. Cleanup unregisters the message handler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Helpers;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Helper;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.LocationService.Contracts;
using static Syrovio.TFTBackend.LocationService.EcgLocation;
using Plugin.BLE.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime;
using System.Threading.Tasks;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
    public class AstroDimInformationViewModel : BaseFeatureViewModel
    {
        /// <summary>
        /// Each pair holds a feature value as the key and its display text as the value; element i
        /// matches item i of the picker collection filled from it.
        /// </summary>
        private List<KeyValuePair<decimal, string>> SwitchOnRangeList;
        private List<KeyValuePair<decimal, string>> SwitchOffRangeList;
        private List<KeyValuePair<int, string>> AstroFadeTimeList;
        private IAstroDimFeature _astroDimFeature;
        private ILocationService _locationService;

        public AstroDimInformationViewModel(IAstroDimFeature astroDimFeature, ILocationService locationService, IKeyService keyService): base(keyService)
        {
            Title = new LocalizedString(() => Resources.AppResources.F_NavigationDimming ?? "");
            _astroDimFeature = astroDimFeature;
            _locationService = locationService;
            // The feature must also implement IFeature: otherwise the "as" cast gives null and
            // reading Info throws.
            var state = _astroDimFeature as IFeature;
            IsEnabled = state.Info.IsEnabled;
            Lock = state.Info.Lock;
            // The collections must exist before FillGuiFields, because the Create methods add to
            // them.
            SwitchOnFadeTimeListValues = new ObservableCollection<string>();
            SwitchOffFadeTimeListValues = new ObservableCollection<string>();
            AstroDimFadeTimeListValues = new ObservableCollection<string>();
            // With this false, CreateGeoLocationValues copies the feature's stored Location and
            // does not query the location service.
            IsGPSLocation = false;
            // Filling runs before subscribing because OnChangeAstroDimMode reads
            // SwitchOffRangeList, which is only assigned during filling.
            FillGuiFields();
            SubscribeToMessages();
        }
        #region GuiFields
        #region AstroDimFields

        private void SubscribeToMessages()
        {
            // The messenger holds this recipient weakly, so it does not keep the view model alive,
            // but Cleanup still unregisters explicitly.
            WeakReferenceMessenger.Default.Register<SelectedAstroModeEvent>(this, (r, m) =>
            {
                OnChangeAstroDimMode(m);
            });
        }
        private void UnsubscribeToMessages()
        {
            WeakReferenceMessenger.Default.Unregister<SelectedAstroModeEvent>(this);
        }
        public override Task Cleanup()
        {
            UnsubscribeToMessages();
            return base.Cleanup();
        }
        private void FillGuiFields()
        {
            // Location loading is not awaited, so the fade-time lists are filled meanwhile. The
            // location text properties keep their searching placeholder until the task sets them,
            // possibly from a pool thread.
            Task.Factory.StartNew(() =>
            {
                CreateGeoLocationValues();
            });
            
            CreateSwitchOnFadeTimeValues();
            CreateSwitchOffFadeTimeValues();
            CreateAstroDimFadeTimeValues();
        }
        private string switchOnFadeTimeValue;
        public string SwitchOnFadeTimeValue
        {
            get => switchOnFadeTimeValue;
            set
            {
                switchOnFadeTimeValue = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<string> switchOnFadeTimeListValues;
        public ObservableCollection<string> SwitchOnFadeTimeListValues
        {
            get => switchOnFadeTimeListValues;
            set
            {
                switchOnFadeTimeListValues = value;
                OnPropertyChanged();
            }
        }
        private int switchOnSelectedIndex = 0;
        public int SwitchOnSelectedIndex
        {
            get
            {
                return switchOnSelectedIndex;
            }
            set
            {
                // A -1 leaves both the stored index and the feature unchanged.
                if (value == -1)
                {
                    // after removal of all items, this is called first 
                    return;
                }
                switchOnSelectedIndex = value;

                // An index past the list end is still stored but does not touch the feature; with
                // 5 entries, index 7 is kept and the feature is unchanged.
                if (switchOnSelectedIndex < SwitchOnRangeList.Count)
                {
                    var item = SwitchOnRangeList[switchOnSelectedIndex];
                    // The decimal key is cast to int, which truncates toward zero: a key of 2.5
                    // would be written as 2.
                    _astroDimFeature.SwitchOnFadeTime = (int)item.Key;
                }
            }
        }
        private void CreateSwitchOnFadeTimeValues()
        {
            SwitchOnRangeList = ConstantListValues.Instance.AstroDimSwitchOnRangeValues();
            foreach (var item in SwitchOnRangeList)
            {
                SwitchOnFadeTimeListValues.Add(item.Value);
            }
            // The feature's int is widened to decimal for the match. If no key matches, Find
            // returns a default pair whose Value is null, so nothing is shown.
            SwitchOnFadeTimeValue = (SwitchOnRangeList.Find(x => x.Key == (decimal)_astroDimFeature.SwitchOnFadeTime)).Value;
            SwitchOnTitle = Resources.AppResources.F_SelectSwitchOnFadeTime;
        }
        private String astroDimFadeTimeValue;
        public string AstroDimFadeTimeValue
        {
            get => astroDimFadeTimeValue;
            set
            {
                astroDimFadeTimeValue = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<String> astroDimFadeTimeListValues;
        public ObservableCollection<String> AstroDimFadeTimeListValues
        {
            get => astroDimFadeTimeListValues;
            set
            {
                astroDimFadeTimeListValues = value;
                OnPropertyChanged();
            }
        }
        private int astroDimSelectedIndex = 0;
        public int AstroDimSelectedIndex
        {
            get
            {
                return astroDimSelectedIndex;
            }
            set
            {
                if (value == -1)
                {
                    // after removal of all items, this is called first 
                    return;
                }
                astroDimSelectedIndex = value;

                if (astroDimSelectedIndex < AstroFadeTimeList.Count)
                {
                    var item = AstroFadeTimeList[astroDimSelectedIndex];
                    // Unlike the switch-on and switch-off setters, this one also broadcasts
                    // ChangedAstroDimFadeTimeEvent, and only when the index falls inside the list.
                    _astroDimFeature.AstroDimFadeTime = item.Key;
                    WeakReferenceMessenger.Default.Send(new ChangedAstroDimFadeTimeEvent(this));
                }
            }
        }
        private void CreateAstroDimFadeTimeValues()
        {
            AstroFadeTimeList = ConstantListValues.Instance.AstroDimRangeValues();
            foreach (var item in AstroFadeTimeList)
            {
                AstroDimFadeTimeListValues.Add(item.Value);
            }
            // The keys here are ints, so they are compared with the feature value directly; no
            // match leaves the text null.
            AstroDimFadeTimeValue = (AstroFadeTimeList.Find(x => x.Key == _astroDimFeature.AstroDimFadeTime)).Value;
            AstroDimTitle = Resources.AppResources.F_SelectAstroDimFadeTime;
        }
        private String switchOffValue;
        public string SwitchOffFadeTimeValue
        {
            get => switchOffValue;
            set
            {
                switchOffValue = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<string> switchOffFadeTimeListValues;
        public ObservableCollection<string> SwitchOffFadeTimeListValues
        {
            get => switchOffFadeTimeListValues;
            set
            {
                switchOffFadeTimeListValues = value;
                OnPropertyChanged();
            }
        }
        private int switchOffSelectedIndex = 0;
        public int SwitchOffSelectedIndex
        {
            get
            {
                return switchOffSelectedIndex;
            }
            set
            {
                if (value == -1)
                {
                    // after removal of all items, this is called first 
                    return;
                }
                switchOffSelectedIndex = value;

                if (switchOffSelectedIndex < SwitchOffRangeList.Count)
                {
                    var item = SwitchOffRangeList[switchOffSelectedIndex];
                    // The same truncating cast as for switch-on applies to this decimal key.
                    _astroDimFeature.SwitchOffFadeTime = (int)item.Key;
                }
            }
        }
        private void CreateSwitchOffFadeTimeValues()
        {
            SwitchOffRangeList = ConstantListValues.Instance.AstroDimSwitchOffRangeValues();
            foreach (var item in SwitchOffRangeList)
            {
                SwitchOffFadeTimeListValues.Add(item.Value);
            }
            SwitchOffFadeTimeValue = (SwitchOffRangeList.Find(x => x.Key == (decimal)_astroDimFeature.SwitchOffFadeTime)).Value;
            SwitchOffTitle = Resources.AppResources.F_SelectSwitchOffFadeTime;
        }
        private bool switchOffEnabled;
        #endregion AstroDimFields
        /// <summary>
        /// These titles raise no change notification, so they are only set during construction,
        /// before the view binds.
        /// </summary>
        public string SwitchOnTitle { get; set; }
        public string SwitchOffTitle { get; set; }
        public string AstroDimTitle { get; set; }
        public bool SwitchOffEnabled
        {
            // Both the stored flag and IsEditable must be true: a stored true with IsEditable
            // false reads as false.
            get => switchOffEnabled && IsEditable;
            set
            {
                switchOffEnabled = value;
                OnPropertyChanged();
            }
        }
        #region Location
        /// <summary>
        /// The four location texts show the searching placeholder until CreateGeoLocationValues or
        /// UpdateLocationInfo replaces them.
        /// </summary>
        private String utcZone = Resources.AppResources.F_Searching;
        public String UtcZone
        {
            get => utcZone;
            set
            {
                utcZone = value;
                OnPropertyChanged();
            }
        }
        private String location = Resources.AppResources.F_Searching;
        public String Location
        {
            get => location;
            set
            {
                location = value;
                OnPropertyChanged();
            }
        }
        public bool isLocationEnabled { get; set; } = true;
        /// <summary>
        /// Locations is resolved through the static import of EcgLocation.
        /// </summary>
        public IList<Location> LocationList
        {
            get => Locations;
        }
        public bool IsLocationEnabled
        {
            get  
            {
                return isLocationEnabled && IsEditable; 
            }  
            set
            {
                isLocationEnabled = value;
                OnPropertyChanged();
            }
        }
        private Location locationSelected = null;
        public Location LocationSelected
        {
            get => locationSelected;
            set
            {
                // Assigning the same object again does nothing, so there is no feature write,
                // event or refresh.
                if (locationSelected != value)
                {
                    var location = value;
                    _astroDimFeature.Location = location;
                    // The event is sent only when a previous selection existed. The first
                    // assignment from a null field updates the feature and the texts without
                    // broadcasting, while later changes broadcast SelectedAstroLocationEvent.
                    if (locationSelected != null)
                    {
                        WeakReferenceMessenger.Default.Send(new SelectedAstroLocationEvent(location));
                    }
                    locationSelected = location;
                    OnPropertyChanged(nameof(LocationSelected));
                    // UpdateLocationInfo reads members of the new selection, so it expects a
                    // non-null location here.
                    UpdateLocationInfo();
                }
            }
        }

        private String latitude = Resources.AppResources.F_Searching;
        public String Latitude
        {
            get => latitude;
            set
            {
                latitude = value;
                OnPropertyChanged();
            }
        }
        private String longitude = Resources.AppResources.F_Searching;
        public String Longitude
        {
            get => longitude;
            set
            {
                longitude = value;
                OnPropertyChanged();
            }
        }
        public bool IsGPSLocation
        {
            get; private set;
        }
        private async void CreateGeoLocationValues()
        {
            if (IsGPSLocation)
            {
                var location = await _locationService.GetCurrentLocationAsync();
                if (location != null)
                {
                    // The offset is taken at the fix's own local time, so the daylight-saving rule
                    // for that moment applies.
                    TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(location.Timestamp.LocalDateTime);
                    // This shows the device's local time-zone name, not a place derived from the
                    // coordinates.
                    Location = TimeZoneInfo.Local.DisplayName;
                    UtcZone = _locationService.GetTimeZoneUtcString(utcOffset);
                    // Coordinates are rounded to three decimals in the current culture's format:
                    // 48.13743 becomes "48.137".
                    Latitude = location.Latitude.ToString("0.000");
                    Longitude = location.Longitude.ToString("0.000");
                }
                else
                {
                    // Without a fix, all four fields show the not-available text instead of
                    // staying on the placeholder.
                    Location = Resources.AppResources.F_NotAvailable;
                    UtcZone = Resources.AppResources.F_NotAvailable;
                    Latitude = Resources.AppResources.F_NotAvailable;
                    Longitude = Resources.AppResources.F_NotAvailable;
                }
            }
            else
            {
                // Going through the property, not the field, means the feature is written back and
                // the UTC and coordinate texts are refreshed.
                LocationSelected = _astroDimFeature.Location;
            }
        }
        private void UpdateLocationInfo()
        {
            // These texts come from the selected location's own offset and coordinates. The
            // coordinates use default ToString, without the three-decimal rounding of the GPS
            // path.
            UtcZone = LocationSelected.GetUTCFromOffset(LocationSelected.Offset);
            Latitude = LocationSelected.LatitudeValue.ToString();
            Longitude = LocationSelected.LongitudeValue.ToString();
        }
        #endregion Location
        #endregion GuiFields
        private void OnChangeAstroDimMode(SelectedAstroModeEvent ev)
        {
            // AnyTime sets only the switch-off display text to the entry keyed 255; the feature's
            // SwitchOffFadeTime and the selected index are not changed here. If no key is 255, the
            // text becomes null.
            if (ev.Mode == AstroDimMode.AnyTime)
            {
                SwitchOffFadeTimeValue = SwitchOffRangeList.Find(l => l.Key == 255).Value;
                // In AnyTime, both the switch-off and location pickers are disabled.
                SwitchOffEnabled = false;
                IsLocationEnabled = false;
            }
            else
            {
                // Other modes re-enable both pickers, though each still also needs IsEditable to
                // be true.
                IsLocationEnabled = true;
                SwitchOffEnabled = true;
            }
        }
    }
}
