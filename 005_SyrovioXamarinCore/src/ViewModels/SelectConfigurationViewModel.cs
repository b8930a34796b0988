/*
 * Builds a grouped list of configurations for one controller type and hands the user's choice back
 * through a navigation parameter. The list can hold three groups: the active controller's current
 * configuration, presets from the data store, and configurations stored locally for that type.
 * Start reads the parameter, which supplies the title, the controller type, whether the current
 * group is wanted, and the callbacks. Loaded then fills ProfileList, and connection-state messages
 * remove or reload the current group. Setting SelectedProfile writes the choice into the
 * parameter, lets OnSelect veto it, then calls Cancel and OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Controller;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.ItemViewModels;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class SelectConfigurationViewModel : ConnectionBaseViewModel
    {
        /// <summary> Groups of configurations (current, preset, custom) offered for selection. </summary>
        public IList<ConfigurationGroupListViewModel> ProfileList { get; } = new ObservableCollectionEx<ConfigurationGroupListViewModel>();

        private readonly IConfigurationDataStore _configurationDataStore;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Group last built from the active controller, kept so that a later disconnect can remove
        /// that exact instance from ProfileList.
        /// </summary>
        private SelectConfigurationViewModel.ConfigurationGroupListViewModel _currentProfile;
        /// <summary>
        /// Backing store for the navigation parameter. SelectedProfile reads and writes through it,
        /// so with no parameter the getter yields null and assignments are ignored.
        /// </summary>
        private Parameter _parameter;

        public SelectConfigurationViewModel(IUserDialogs userDialogs, IConfigurationDataStore configurationDataStore)
        {
            _configurationDataStore = configurationDataStore;
            _userDialogs = userDialogs;

            Title = AppResources.Profiles;
        }

        /// <summary>
        /// Decides whether Loaded and an Online state change query the active controller. It is
        /// copied from the parameter, or forced to false in Start when there is none.
        /// </summary>
        public bool IsCurrentConfigurationShown { get; set; }


        /// <summary>
        /// The setter starts an async void method and returns at once. The stored value and its
        /// change notification only follow after OnSelect has completed.
        /// </summary>
        public ProfileListItemViewModel SelectedProfile
        {
            get { return _parameter?.SelectedProfile; }
            set
            {
                SetSelectedProfileAsync(value);
            }
        }

        /// <summary>
        /// Assigning copies Title and IsCurrentConfigurationShown from the parameter. Assigning
        /// null clears the parameter but leaves the previous title and flag in place.
        /// </summary>
        public Parameter SelectConfigurationViewModelParameters
        {
            protected get { return _parameter; }
            set
            {
                _parameter = value;
                if (_parameter == null)
                    return;
                Title = _parameter.Title;
                IsCurrentConfigurationShown = _parameter.IsCurrentConfigurationShown;
            }
        }

        /// <summary>
        /// Used to filter presets and stored configurations, and to match against the active
        /// controller's type.
        /// </summary>
        private ControllerType ConfigurationControllerType
        {
            get { return SelectConfigurationViewModelParameters.ControllerType; }
        }

        

        /// <summary>
        /// Stores the profile first so that OnSelect can read it from the parameter. A false result
        /// resets it to null and raises the change so bindings drop the highlight. Otherwise the
        /// change is raised, then Cancel is called, then OnClose. Because the method is async void,
        /// failures are caught here, logged and shown in a dialog instead of escaping to the
        /// caller.
        /// </summary>
        private async void SetSelectedProfileAsync(ProfileListItemViewModel profile)
        {
            try
            {
                if (_parameter == null || profile == null)
                    return;

                _parameter.SelectedProfile = profile;

                if (_parameter.OnSelect != null)
                {
                    if (!await _parameter.OnSelect())
                    {
                        _parameter.SelectedProfile = null;

                        RaisePropertyChanged(nameof(SelectedProfile));
                        return;
                    }
                }

                RaisePropertyChanged(nameof(SelectedProfile));

                Cancel();

                _parameter.OnClose?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(SetSelectedProfileAsync), ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringSelectionOfAProfile);
            }
        }

        /// <summary>
        /// Groups are added in order: current (only when requested and non-empty), then presets
        /// (always, even if empty), then custom (only if non-empty). The two loaders show their own
        /// error dialog and rethrow. A failure therefore ends the sequence early: if the current
        /// configuration fails to load, neither the preset nor the custom group is added. The
        /// loading indicator is hidden in finally on every path.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();

            try
            {
                _userDialogs.ShowLoading();

                // Get all configurations (presets, local storage, device).
                if (IsCurrentConfigurationShown)
                {
                    // Get current configuration of an active controller.
                    _currentProfile = await LoadCurrentConfigurationAsync();
                    // The group is empty when the controller is offline or of another type, so
                    // nothing is added in that case.
                    if (_currentProfile.Any())
                        ProfileList.Add(_currentProfile);
                }

                // Get default presets.
                ProfileList.Add(LoadDefaultPresets());

                // Get local configurations.
                var myProfiles = await LoadMyConfigurationsAsync();
                if (myProfiles.Any())
                    ProfileList.Add(myProfiles);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, nameof(SelectConfigurationViewModel), nameof(Loaded));
            }
            finally
            {
                _userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Disconnected and Unknown both drop the current group. Nothing follows the switch, so
        /// return and break have the same effect. Online reloads the configuration and appends a
        /// fresh group. Any other state throws, and the exception is caught and logged here.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);

            try
            {
                // Remove current configuration from the list depending on controller state.
                switch (CurrentDeviceState)
                {
                    case(ControllerState.Disconnected):
                        if (_currentProfile != null)
                            ProfileList.Remove(_currentProfile);
                        return;
                    case(ControllerState.Unknown):
                        if (_currentProfile != null)
                            ProfileList.Remove(_currentProfile);
                        break;
                    case(ControllerState.Online):
                        if (IsCurrentConfigurationShown)
                        {
                            // Get current configuration of an active controller.
                            _currentProfile = await LoadCurrentConfigurationAsync();
                            if (_currentProfile.Any())
                                ProfileList.Add(_currentProfile);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(OnActiveControllerConnectionStateChangedAsync), ex);
            }
        }

        /// <summary>
        /// Returns a group with zero or one item. The controller is read only when it is online and
        /// its type equals the requested type. Errors are logged, shown in a dialog and rethrown,
        /// so callers stop as well.
        /// </summary>
        private async Task<ConfigurationGroupListViewModel> LoadCurrentConfigurationAsync()
        {
            try
            {
                var tempList = new List<ProfileListItemViewModel>();

                if (IsCurrentControllerOnline && (ConfigurationControllerType == ActiveController.Type))
                {
                    await ActiveController.LoadConfigurationParametersFastAsync(false);

                    // Get subscribed loaded configuration parameters.
                    var loadedData = ActiveController.Configuration;
                    string name = loadedData.Name;
                    string description = loadedData.Description;


                    // A name that matches a preset of this type is replaced by its localized form.
                    // The description is localized only when it is non-empty, whereas presets
                    // loaded from the store always have theirs localized.
                    if (IsPresetConfiguration(name))
                    {
                        name = name.GetLocalizedProfileTypeName();
                        if (!string.IsNullOrEmpty(description))
                            description = description.GetLocalizedProfileTypeDescription(ActiveController.Type);
                    }

                    tempList.Add(new ProfileListItemViewModel(loadedData, name, description));
                }


                var templistViewModel = new ConfigurationGroupListViewModel(tempList)
                {
                    GroupLongName = AppResources.CurrentConfigurations,
                    GroupShortName = AppResources.Current
                };

                return templistViewModel;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(LoadCurrentConfigurationAsync), ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingTheCurrentConfiguration);
                throw;
            }
        }

        /// <summary>
        /// A configuration counts as a preset when the store returns a preset for this name and
        /// controller type.
        /// </summary>
        private bool IsPresetConfiguration(string name)
        {
            var preset = _configurationDataStore.GetPresetConfiguration(name, this.ConfigurationControllerType);
            return preset != null;
        }

        private ConfigurationGroupListViewModel LoadDefaultPresets()
        {
            // Get default configurations.
            var defconfs = _configurationDataStore.GetPresetConfigurations(this.ConfigurationControllerType);
            // Each preset gets a localized name and description through
            // CreateProfileListItemViewModelFromConfiguration.
            var configurations = defconfs.Select(CreateProfileListItemViewModelFromConfiguration).ToList();

            var listviewmodel = new ConfigurationGroupListViewModel(configurations)
            {
                GroupLongName = AppResources.PresetConfigurations,
                GroupShortName = AppResources.Preset
            };

            return listviewmodel;
        }

        private ProfileListItemViewModel CreateProfileListItemViewModelFromConfiguration(Configuration configuration)
        {
            return new ProfileListItemViewModel(configuration, configuration.Name.GetLocalizedProfileTypeName(), configuration.Description.GetLocalizedProfileTypeDescription(ConfigurationControllerType));
        }

        /// <summary>
        /// Loads every stored configuration, then keeps those whose Type equals the requested
        /// controller type. Names and descriptions are shown as stored, without localization.
        /// Errors are logged, shown in a dialog and rethrown.
        /// </summary>
        private async Task<ConfigurationGroupListViewModel> LoadMyConfigurationsAsync()
        {
            try
            {
                var localDsConfigurations = await _configurationDataStore.LoadAllAsync();
                var configurations = localDsConfigurations.Where(configuration => configuration.Type == ConfigurationControllerType).ToList();
                var viewModel = new ConfigurationGroupListViewModel(configurations.Select(cfg => new ProfileListItemViewModel(cfg, cfg.Name, cfg.Description)))
                {
                    GroupLongName = AppResources.CustomConfigurations,
                    GroupShortName = AppResources.Custom
                };

                return viewModel;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("LoadMyConfigurationsAsync", ex);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingTheLocalConfiguration);
                throw;
            }
        }

        /// <summary>
        /// When ClassParameter is not a Parameter, the as cast yields null and the defaults apply:
        /// the generic title and no current group. Exceptions are logged and rethrown.
        /// </summary>
        public override void Start()
        {
            base.Start();

            try
            {
                // Parameter.
                SelectConfigurationViewModelParameters = ClassParameter as Parameter;

                // Default state.
                if (SelectConfigurationViewModelParameters == null)
                {
                    Title = AppResources.Profiles;
                    IsCurrentConfigurationShown = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(Start), ex);
                throw;
            }
        }

        /// <summary>
        /// A collection of profile items carrying a long and a short group label, which is the
        /// element type of ProfileList.
        /// </summary>
        public class ConfigurationGroupListViewModel : ObservableCollectionEx<ProfileListItemViewModel>
        {
            public ConfigurationGroupListViewModel(IEnumerable<ProfileListItemViewModel> configs) : base(configs)
            {
            }


            public string GroupLongName { get; set; }

            public string GroupShortName { get; set; }
        }

        /// <summary>
        /// Input and output of the page. SelectedProfile carries the result back to the caller once
        /// a profile has been chosen.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public string Title { get; set; }


            public bool IsCurrentConfigurationShown { get; set; }

            public Action OnClose { get; set; }

            /// <summary>
            /// Returning false rejects the selection and keeps the page open.
            /// </summary>
            public Func<Task<bool>> OnSelect { get; set; }

            public ControllerType ControllerType { get; set; }

            public ProfileListItemViewModel SelectedProfile { get; set; }
        }
    }
}
