/*
 * Shows a grouped list of configuration profiles for the controller type named in a Parameter
 * object, and lets the user pick one. When the view loads, it adds a custom group (only if that
 * group has items) and then a preset group. When the active controller comes online, a group
 * holding that controller's current configuration can be added; it is removed again when the
 * controller goes offline. The Parameter must be set before Loaded runs, because
 * ConfigurationControllerType reads it without a null check; Start sets it from ClassParameter.
 * Picking a profile stores it on the Parameter and lets the caller's OnSelect approve it; the view
 * then closes and calls OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.Items;

namespace Syrovio.Bt.Core.ViewModels
{
    public class MucotaSelectConfigurationViewModel : ConnectionBaseViewModel
    {
        private readonly IConfigurationDataStore _configurationDataStore;
        /// <summary>
        /// Group built from the active controller's configuration; this instance is kept so the
        /// Offline branch can remove the same object it added.
        /// </summary>
        private ConfigurationGroupListViewModel _currentProfile;
        /// <summary>
        /// Caller-supplied settings; it also carries the chosen profile, so the caller can read the
        /// selection after the view closes.
        /// </summary>
        private Parameter _parameter;
        public IList<ConfigurationGroupListViewModel> ProfileList { get; } = new ObservableCollectionEx<ConfigurationGroupListViewModel>();

        public MucotaSelectConfigurationViewModel(IConfigurationDataStore configurationDataStore)
        {
            _configurationDataStore = configurationDataStore;
            Title = AppResources.Profiles;
        }

        public bool IsCurrentConfigurationShown { get; set; }

        /// <summary>
        /// The value lives on the Parameter, so the getter returns null without one. The setter
        /// starts the async handler without awaiting it, so the getter can return the new profile
        /// before OnSelect has answered.
        /// </summary>
        public ProfileListItemViewModel SelectedProfile
        {
            get => _parameter?.SelectedProfile;
            set => SetSelectedProfileAsync(value);
        }
        public Parameter SelectConfigurationViewModelParameters
        {
            protected get => _parameter;
            set
            {
                _parameter = value;
                Title = _parameter?.Title;
                // Comparing with true turns a missing Parameter into false.
                IsCurrentConfigurationShown = _parameter?.IsCurrentConfigurationShown == true;
            }
        }

        /// <summary>
        /// Throws NullReferenceException when no Parameter has been set, so every loader below
        /// needs Start to have run first.
        /// </summary>
        private ControllerTypes  ConfigurationControllerType => SelectConfigurationViewModelParameters.ControllerType;

        /// <summary>
        /// Runs as async void, so all failures are caught here, logged and shown as an error dialog
        /// instead of reaching the caller.
        /// </summary>
        private async void SetSelectedProfileAsync(ProfileListItemViewModel profile)
        {
            try
            {
                // A null profile is ignored, so clearing the list selection does nothing.
                if (_parameter == null || profile == null ) return;
               															
                _parameter.SelectedProfile = profile;

                if (_parameter.OnSelect != null)
                {
                    // If OnSelect answers false, the selection is rolled back and announced, so
                    // the list loses its highlight while the view stays open.
                    if (!await _parameter.OnSelect())
                    {
                        _parameter.SelectedProfile = null;
                        await RaisePropertyChanged(() => SelectedProfile);
                        return;
                    }

                }
				await RaisePropertyChanged(() => SelectedProfile);
                // The view is closed first, and only then is the caller's OnClose callback run.
                await Cancel();
                _parameter.OnClose?.Invoke();
            }

            catch (Exception e)
            {
                Logger.Current.Exception(nameof(SetSelectedProfileAsync), e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringSelectionOfAProfile);

            }
		}

        public override async void Loaded()
        {
            base.Loaded();
            try
            {
                UserDialogs.ShowLoading();
                // The filter flag comes from the Parameter and is false without one, in which case
                // every stored configuration is listed.
                var groupMy = await LoadMyConfigurationsAsync(_parameter?.FilterByControllerType == true);
                if (groupMy.Any())
                {
                    ProfileList.Add(groupMy);
                }
                // The preset group is always added, after the custom group.
                ProfileList.Add(LoadDefaultPresets());

            }
            catch (Exception e)
            {
                Track.TrackWarning(e, nameof(MucotaSelectConfigurationViewModel), nameof(Loaded));
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        protected override async void OnActiveControllerConnectionStateChangedAsync(
            ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            try
            {
                // Values other than Offline and Online throw, and the catch below only logs that.
                switch (CurrentDeviceState)
                {
                    case ControllerState.Offline:
                        if (_currentProfile != null)
                        {
                            ProfileList.Remove(_currentProfile);
                        }

                        break;
                    case ControllerState.Online:
                        if (IsCurrentConfigurationShown)
                        {
                            // The group is stored even when it is empty, but it is only added to
                            // the list when it has an item.
                            _currentProfile = await LoadCurrentConfigurationAsync();
                            if (_currentProfile.Any())
                            {
                                ProfileList.Add(_currentProfile);
                            }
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
        /// Returns a group with at most one item. It is empty unless the controller is online and
        /// its type matches the Parameter's ControllerType. Errors show a dialog and are rethrown.
        /// </summary>
        private async Task<ConfigurationGroupListViewModel> LoadCurrentConfigurationAsync()
        {
            try
            {
                List<ProfileListItemViewModel> templist = new List<ProfileListItemViewModel>();
                if (IsCurrentControllerOnline
                    && ConfigurationControllerType == ActiveController.Type)
                {
                    // Refreshes the controller's parameters before Configuration is read, so the
                    // name and description are current.
                    await ActiveController.LoadConfigurationParametersFastAsync();
                    ConfigurationParametersProxy currentConfig = ActiveController.Configuration;

                    string profileName = currentConfig.Name;
                    string profileDescription = currentConfig.Description;

                    // Preset names get a localized display name; the description is localized only
                    // when it is non-empty.
                    if (IsPresetConfiguration(profileName))
                    {
                        profileName = profileName.GetLocalizedProfileTypeName();
                        if (profileDescription != null && profileDescription.Length != 0)
                        {
                            profileDescription = profileDescription.GetLocalizedProfileTypeDescription(ActiveController.Type);
                        }
                    }

                    templist.Add(new ProfileListItemViewModel(currentConfig, profileName, profileDescription));
                }

                var currentConfigs =
                    new ConfigurationGroupListViewModel(templist)
                    {
                        GroupLongName = AppResources.CurrentConfigurations,
                        GroupShortName = AppResources.Current
                    };

                return currentConfigs;
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(LoadCurrentConfigurationAsync), e);
                await UserDialogs.ShowErrorDialogAsync( AppResources.ErrorDuringLoadingTheCurrentConfiguration);
                throw;
            }
        }

        private bool IsPresetConfiguration(string name)
        {
            return _configurationDataStore.IsPresetConfiguration(name, ConfigurationControllerType);
        }

        /// <summary>
        /// When the store has no presets for this type, it creates them with
        /// Constants.OfflineControllerVersion and reads them again, so the group is filled on first
        /// use.
        /// </summary>
        public ConfigurationGroupListViewModel LoadDefaultPresets()
        {
            var presets = _configurationDataStore.GetPresetConfigurations(ConfigurationControllerType);
            if (!presets.Any())
            {
                _configurationDataStore.CreatePresetConfigurations(ConfigurationControllerType,
                    Constants.OfflineControllerVersion);
            }

            var defaultsConfigs = new ConfigurationGroupListViewModel(_configurationDataStore
                .GetPresetConfigurations(ConfigurationControllerType)
                .Select(CreateProfileListItemViewModelFromConfiguration).ToList())
            {
                GroupLongName = AppResources.PresetConfigurations,
                GroupShortName = AppResources.Preset
            };

            return defaultsConfigs;
        }

        private ProfileListItemViewModel CreateProfileListItemViewModelFromConfiguration(Configuration configuration)
        {
            // Unlike the current-configuration path, both the name and the description are
            // localized unconditionally here.
            var profileName = configuration.Name.GetLocalizedProfileTypeName();
            var description = configuration.Description.GetLocalizedProfileTypeDescription(ConfigurationControllerType);

            return new ProfileListItemViewModel(configuration, profileName, description);
        }

        /// <summary>
        /// Stored names and descriptions are shown as they are, without localization. With
        /// filterByType, only configurations whose Type equals the Parameter's controller type are
        /// kept. Errors show a dialog and are rethrown.
        /// </summary>
        public async Task<ConfigurationGroupListViewModel> LoadMyConfigurationsAsync(bool filterByType = true)
        {
            try
            {
                List<Configuration> localConfigurations = await _configurationDataStore.LoadAllAsync();

                var myConfigs = new ConfigurationGroupListViewModel(
                    (filterByType ? localConfigurations.Where(configuration => configuration.Type == ConfigurationControllerType).ToList() : localConfigurations)
                    .Select(cfg => new ProfileListItemViewModel(cfg, cfg.Name, cfg.Description)))
                {
                    GroupLongName = AppResources.CustomConfigurations,
                    GroupShortName = AppResources.Custom
                };
                return myConfigs;
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(LoadMyConfigurationsAsync), e);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringLoadingTheLocalConfiguration);
                throw;
            }
        }

        public override void Start()
        {
            base.Start();
            try
            {
                // If ClassParameter is not a Parameter, `as` yields null, and the setter then sets
                // Title to null.
                SelectConfigurationViewModelParameters = ClassParameter as Parameter;
                if (SelectConfigurationViewModelParameters == null)
                {
                    // Restores the default title that the null assignment above cleared.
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

        /// <summary>
        /// A list of profile items that also carries a long and a short label for the group.
        /// </summary>
        public class ConfigurationGroupListViewModel : ObservableCollectionEx<ProfileListItemViewModel>
        {
            public ConfigurationGroupListViewModel(IEnumerable<ProfileListItemViewModel> configs) : base(configs)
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
            /// Returns false to veto a selection, which keeps the view open.
            /// </summary>
            public Func<Task<bool>> OnSelect { get; set; }
            public ControllerTypes ControllerType { get; set; }
            public bool FilterByControllerType { get; set; }
            public Version ControllerFwVersion { get; set; }
            public ProfileListItemViewModel SelectedProfile { get; set; }
        }
    }
}
