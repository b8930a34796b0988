/*
 * Shows the configuration profiles for one controller type, grouped as the configuration on the
 * connected controller, preset configurations and user-saved configurations, and reports the
 * user's pick back to the caller. Start reads the caller's Parameter, which sets the title,
 * whether the current group is shown, and the controller type every loader filters on. Loaded then
 * fills ProfileList group by group. Connection messages add the current group when the controller
 * comes online and remove it when it goes offline. Setting SelectedProfile stores the choice in
 * the shared Parameter, lets OnSelect veto it, and on acceptance calls Cancel and then OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.Items;
using Extensions = Syrovio.Bt.Core.Extensions.Extensions;

namespace Syrovio.Bt.Core.ViewModels
{
    public class SelectConfigurationViewModel : ConnectionBaseViewModel
    {
        private readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// The group last built from the connected controller, kept so the offline handler can
        /// remove that same instance from ProfileList.
        /// </summary>
        private ConfigurationGroupListViewModel _currentProfile;

        /// <summary>
        /// One titled group in the grouped profile list; the long and short names are its header
        /// texts.
        /// </summary>
        public class ConfigurationGroupListViewModel : ObservableCollectionEx<ProfileListItemViewModel>
        {
            public ConfigurationGroupListViewModel(IEnumerable<ProfileListItemViewModel> configs)
                : base(configs)
            {
            }

            public string GroupLongName { get; set; }
            public string GroupShortName { get; set; }
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public string Title { get; set; }
            public bool IsCurrentConfigurationShown { get; set; }
            public Action OnClose { get; set; }
            /// <summary>
            /// Called after the choice has already been stored in SelectedProfile; returning false
            /// undoes the selection.
            /// </summary>
            public Func<Task<bool>> OnSelect { get; set; }
            public ControllerTypes ControllerType { get; set; }
            public Version ControllerFwVersion { get; set; }
            /// <summary>
            /// The selection result, written by the SelectedProfile setter, so the caller reads it
            /// from the same Parameter object it passed in.
            /// </summary>
            public ProfileListItemViewModel SelectedProfile { get; set; }
        }

        private Parameter _parameter;

        public IList<ConfigurationGroupListViewModel> ProfileList { get; } = new ObservableCollectionEx<ConfigurationGroupListViewModel>();

        public SelectConfigurationViewModel(IConfigurationDataStore configurationDataStore)
        {
            _configurationDataStore = configurationDataStore;
            Title = AppResources.Profiles;
        }

        /// <summary>
        /// Copied from the parameter when SelectConfigurationViewModelParameters is set; it decides
        /// whether the current-configuration group is loaded.
        /// </summary>
        public bool IsCurrentConfigurationShown { get; set; }

        public ProfileListItemViewModel SelectedProfile
        {
            // Null when no parameter is set or nothing has been chosen yet.
            get => _parameter?.SelectedProfile;
            // The setter starts an async void call and returns at once; the property change is
            // raised later from inside that call.
            set => SetSelectedProfileAsync(value);
        }

        public Parameter SelectConfigurationViewModelParameters
        {
            protected get => _parameter;
            set
            {
                _parameter = value;
                // Keeps the existing title when the parameter or its Title is null.
                Title = _parameter?.Title ?? Title;
                IsCurrentConfigurationShown = _parameter?.IsCurrentConfigurationShown ?? false;
            }
        }

        /// <summary>
        /// Reads the controller type from the parameter set in Start; all three loaders filter on
        /// it.
        /// </summary>
        private ControllerTypes ConfigurationControllerType => SelectConfigurationViewModelParameters.ControllerType;

        /// <summary>
        /// Because this is async void, exceptions cannot reach the caller. They are logged here and
        /// shown as an error dialog instead.
        /// </summary>
        private async void SetSelectedProfileAsync(ProfileListItemViewModel profile)
        {
            try
            {
                if (_parameter == null || profile == null)
                {
                    return;
                }

                _parameter.SelectedProfile = profile;

                if (_parameter.OnSelect != null)
                {
                    // A false result clears the stored choice and raises the change, so the bound
                    // list shows nothing selected and the view stays open.
                    if (!await _parameter.OnSelect())
                    {
                        _parameter.SelectedProfile = null;
                        await RaisePropertyChanged(nameof(SelectedProfile));
                        return;
                    }
                }

                // The selection is accepted: announce it, call Cancel, then run the caller's
                // OnClose.
                await RaisePropertyChanged(nameof(SelectedProfile));
                await Cancel();
                _parameter.OnClose?.Invoke();
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(SetSelectedProfileAsync), e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringSelectionOfAProfile);
            }
        }

        /// <summary>
        /// Groups are added in the order current, preset, custom. The current and custom groups are
        /// added only when non-empty, but the preset group is always added. A failure in any loader
        /// skips the remaining groups and is tracked as a warning. The loading indicator is hidden
        /// in finally either way.
        /// </summary>
        public override async void Loaded()
        {
            base.Loaded();
            try
            {
                UserDialogs.ShowLoading();
                if (IsCurrentConfigurationShown)
                {
                    _currentProfile = await LoadCurrentConfigurationAsync();
                    
                    if (_currentProfile.Any())
                    {
                        ProfileList.Add(_currentProfile);
                    }
                }

                ProfileList.Add(LoadDefaultPresets());

                ConfigurationGroupListViewModel custom = await LoadMyConfigurationsAsync();
                if (custom.Any())
                {
                    ProfileList.Add(custom);
                }
            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(SelectConfigurationViewModel), nameof(Loaded));
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            try
            {
                // Only Online and Offline are handled. Any other state throws
                // ArgumentOutOfRangeException, which the catch below logs.
                switch (CurrentDeviceState)
                {
                    case ControllerState.Online:
                        if (IsCurrentConfigurationShown)
                        {
                            _currentProfile = await LoadCurrentConfigurationAsync();
                            if (_currentProfile.Any())
                            {
                                ProfileList.Add(_currentProfile);
                            }
                        }
                        break;
                    case ControllerState.Offline:
                        // _currentProfile is null if no current group was ever loaded, and then
                        // nothing is removed.
                        if (_currentProfile != null)
                        {
                            ProfileList.Remove(_currentProfile);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(OnActiveControllerConnectionStateChangedAsync), e);
            }
        }

        /// <summary>
        /// Returns an empty group unless the controller is online and its type equals the requested
        /// type. Otherwise the configuration is read after LoadConfigurationParametersFastAsync. A
        /// preset name gets localized text, and so does a non-empty description; other names stay
        /// as stored. Errors are logged, shown in a dialog and rethrown, so the caller's handler
        /// sees them too.
        /// </summary>
        private async Task<ConfigurationGroupListViewModel> LoadCurrentConfigurationAsync()
        {
            try
            {
                List<ProfileListItemViewModel> templist = new List<ProfileListItemViewModel>();

                if (IsCurrentControllerOnline && ConfigurationControllerType == ActiveController.Type)
                {
                    await ActiveController.LoadConfigurationParametersFastAsync();
                    ConfigurationParametersProxy config = ActiveController.Configuration;

                    var name = config.Name;
                    var description = config.Description;

                    if (IsPresetConfiguration(name))
                    {
                        name = name.GetLocalizedProfileTypeName();
                        if (!string.IsNullOrEmpty(description))
                        {
                            description = description.GetLocalizedProfileTypeDescription(ActiveController.Type);
                        }
                    }
                    templist.Add(new ProfileListItemViewModel(config, name, description));
                }

                return new ConfigurationGroupListViewModel(templist)
                {
                    GroupLongName = AppResources.CurrentConfigurations,
                    GroupShortName = AppResources.Current
                };
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(LoadCurrentConfigurationAsync), e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingTheCurrentConfiguration);
                throw;
            }
        }

        private bool IsPresetConfiguration(string name)
        {
            return _configurationDataStore.IsPresetConfiguration(name, ConfigurationControllerType);
        }

        /// <summary>
        /// Presets for the type are created on first use with Constants.OfflineControllerVersion,
        /// then read again so the new ones are included.
        /// </summary>
        private ConfigurationGroupListViewModel LoadDefaultPresets()
        {
            //Create on demans
            if (!_configurationDataStore.GetPresetConfigurations(ConfigurationControllerType).Any())
            {
                _configurationDataStore.CreatePresetConfigurations(ConfigurationControllerType, Constants.OfflineControllerVersion);
            }

            return new ConfigurationGroupListViewModel(_configurationDataStore.GetPresetConfigurations(ConfigurationControllerType).Select(CreateProfileListItemViewModelFromConfiguration).ToList())
            {
                GroupLongName = AppResources.PresetConfigurations,
                GroupShortName = AppResources.Preset,
            };
        }

        /// <summary>
        /// Preset entries get a localized name and description; custom entries keep their stored
        /// text.
        /// </summary>
        private ProfileListItemViewModel CreateProfileListItemViewModelFromConfiguration(Configuration n)
        {
            return new ProfileListItemViewModel(n, n.Name.GetLocalizedProfileTypeName(), n.Description.GetLocalizedProfileTypeDescription(ConfigurationControllerType));
        }

        /// <summary>
        /// Lade alle Custom Profiles
        /// </summary>
        /// <returns></returns>
        private async Task<ConfigurationGroupListViewModel> LoadMyConfigurationsAsync()
        {
            try
            {
                // Loads every stored configuration and keeps only those of the requested
                // controller type.
                return new ConfigurationGroupListViewModel((await _configurationDataStore.LoadAllAsync()).Where(configuration => configuration.Type == ConfigurationControllerType)
                    .Select(cfg => new ProfileListItemViewModel(cfg, cfg.Name , cfg.Description))
                    .ToList())
                {
                    GroupLongName = AppResources.CustomConfigurations,
                    GroupShortName = AppResources.Custom
                };
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(LoadMyConfigurationsAsync), e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingTheLocalConfiguration);
                throw;
            }
        }

        /// <summary>
        /// A missing or wrong-type ClassParameter leaves the parameter null, and the title and
        /// current-group flag are then reset to defaults. Exceptions are logged and rethrown.
        /// </summary>
        public override void Start()
        {
            base.Start();
            try
            {
                //Get ViewModelParameter
                SelectConfigurationViewModelParameters = ClassParameter as Parameter;

                //Default
                if (SelectConfigurationViewModelParameters == null)
                {
                    Title = AppResources.Profiles;
                    IsCurrentConfigurationShown = false;
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(Start), e);
                throw;
            }
        }
    }
}
