/*
 * Lets the user name, describe and save a controller configuration that the caller hands in
 * through a Parameter object. Start takes that Parameter and builds two reserved lists: the names
 * of stored presets of the same controller type, and the names of the profile type enum members.
 * Name and Description read and write straight through to the shared configuration, and the two
 * prompt commands edit them. SaveCommand checks the input against the reserved lists, then either
 * inserts the configuration or, after the user confirms, overwrites a record with the same name.
 * It then closes the screen and passes the configuration to the caller's OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;
using ContentShare = Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration.Configuration;

namespace Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard
{
    /// <summary>
    /// The screen closes itself with Cancel both after a successful save and when it is opened
    /// without a Parameter.
    /// </summary>
    public class SaveConfigurationViewModel : ConnectionBaseViewModel
    {
        private readonly IConfigurationDataStore _configDataStore;
        private readonly IUserDialogs _userDialogs;
        private Parameter _parameter;
        private Command _saveCommand;

        public SaveConfigurationViewModel(IUserDialogs userDialogs, IConfigurationDataStore configDataStore)
        {
            _configDataStore = configDataStore;
            _userDialogs = userDialogs;
            Title = AppResources.SaveConfigurationAs;
        }

        /// <summary>
        /// Every bound property and the save path read through this, so they need Start to have set
        /// _parameter first.
        /// </summary>
        private ContentShare Configuration => _parameter.Configuration;

        public string Name
        {
            get
            {
                return Configuration.Name;
            }
            set
            {
                // The old value is passed to NormalizeNameString along with the new one, and its
                // result, not the raw input, is stored. An unchanged value returns early, so no
                // PropertyChanged is raised.
                string newValue = Configuration.Name;
                if (newValue == value)
                {
                    return;
                }

                newValue = Utils.Utils.NormalizeNameString(newValue, value);

                Configuration.Name = newValue;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string Description
        {
            get
            {
                return Configuration.Description;
            }

            set
            {
                string newValue = Configuration.Description;
                if (newValue == value)
                {
                    return;
                }

                // This follows the same flow as Name, using the description normalizer instead.
                newValue = Utils.Utils.NormalizeDescriptionString(newValue, value);

                Configuration.Description = newValue;
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// This is filled once in Start and read on every save. It holds the preset names of the
        /// current controller type in both raw and localized form.
        /// </summary>
        private List<string> NotAllowedConfigurationNames { get; set; }
        /// <summary>
        /// This holds every ProfileType member name. A description equal to one is refused on save
        /// and cleared in Start.
        /// </summary>
        private List<string> NotAllowedDescriptionNames { get; set; }

        /// <summary>
        /// The command is cached so that ChangeCanExecute in SaveConfigurationAsync refreshes the
        /// same instance the view holds. CanExecute is false while IsBusy is set.
        /// </summary>
        public ICommand SaveCommand => _saveCommand
                                       ?? (_saveCommand = new Command(
                                           async () => await SaveConfigurationAsync(), () => !IsBusy));

        public ICommand ChangeNameCommand => new Command(async () =>
        {
            var config = new PromptConfig()
            {
                Text = Name,
                Title = AppResources.Name,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.Ok,
                Message = AppResources.AddNameMessage,
                Placeholder = AppResources.NamePlaceHolder
            };

            // Name changes only when RequestInputAsync returns true, so cancelling keeps the old
            // name. A new Command is built on every read of this property.
            if (await InputUtils.RequestInputAsync(UserDialogs, config, 16))
            {
                Name = config.Text;
            }
        });

        public ICommand ChangeDescriptionCommand => new Command(async () =>
        {
            var config = new PromptConfig()
            {
                Text = Description,
                Title = AppResources.Description,
                CancelText = AppResources.Cancel,
                InputType = InputType.Default,
                OkText = AppResources.Ok,
                Message = AppResources.AddDescriptionMessage,
                Placeholder = AppResources.DescriptionPlaceHolder,
            };

            // This works like the name prompt but passes 64 where that one passes 16.
            if (await InputUtils.RequestInputAsync(UserDialogs, config, 64))
            {
                Description = config.Text;
            }
        });

        public bool IsModal => true;

        private List<string> GetNotAllowedConfigurationNames()
        {
            Func<global::Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration.Configuration,IEnumerable<string>> prepareNames = configuration =>
            {
                // Each preset adds both its stored name and the localized string for it. For a
                // preset named A that localizes to B, both A and B become reserved.
                var configurationName = configuration.Name;
                return new[] { configurationName, LocalizationService.GetString(configurationName) };
            };
            return _configDataStore.GetPresetConfigurations(Configuration.Type)
                                   .SelectMany(prepareNames)
                                   .ToList();
        }

        private async Task SaveConfigurationAsync()
        {
            try
            {
                // This stops a second save from starting while one is already running, in addition
                // to the CanExecute check.
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                _saveCommand?.ChangeCanExecute();

                // The checks run in order, and only the first one that fails sets the alert, which
                // is shown after the branch. The store is written only when every check passes.
                string alertMessage = null;
                if (Name == string.Empty)
                {
                    alertMessage = AppResources.MandatoryFieldsError;
                }
                else if (NotAllowedConfigurationNames.Contains(Name))
                {
                    alertMessage = AppResources.NotAllowedConfigurationName;
                }
                else if (NotAllowedDescriptionNames.Contains(Description))
                {
                    alertMessage = AppResources.NotAllowedConfigurationDescription;
                }
                else if (!await _configDataStore.CanSaveAsync(Configuration))
                {
                    // The user is asked to overwrite when the store reports that the configuration
                    // can't be saved as new. If they decline, nothing is saved and no alert is
                    // shown.
                    if (await _userDialogs.ConfirmAsync(AppResources.OverwriteConfiguration, AppResources.NameAlreadyExists, AppResources.Yes, AppResources.No))
                    {
                        await OverwriteConfiguration();
                    }
                }
                else
                {
                    _userDialogs.ShowLoading(AppResources.PleaseWait);
                    // On the insert path only, a SwitchOffDelayTime of 32767 is stored as 900. The
                    // overwrite path keeps the value as it is.
                    if (Configuration.SwitchOffDelayTime == 32767)
                    {
                        Configuration.SwitchOffDelayTime = 900;
                    }
                    await _configDataStore.InsertAsync(Configuration);
                    _userDialogs.HideLoading();
                    // The screen closes before OnClose receives the saved configuration.
                    Cancel();
                    _parameter?.OnClose?.Invoke(Configuration);
                }

                if (alertMessage != null)
                {
                    await _userDialogs.AlertAsync(alertMessage);
                }
            }
            catch (Exception ex)
            {
                // This hides a loading indicator that the insert branch may have left open if the
                // store throws.
                _userDialogs.HideLoading();
                Track.TrackError(ex, GetType().Name, nameof(SaveConfigurationAsync));

                await _userDialogs.ShowErrorDialogAsync(AppResources.SaveConfigurationError);
            }
            finally
            {
                // This runs on every exit, so the save command is enabled again.
                IsBusy = false;
                _saveCommand?.ChangeCanExecute();
            }
        }

        private async Task OverwriteConfiguration()
        {
            _userDialogs.ShowLoading(AppResources.PleaseWait);
            // The Id of the stored configuration with the same name is copied over, so
            // SaveOrUpdateAsync replaces that record instead of adding a new one.
            Configuration.Id = (await _configDataStore.LoadAsync(Configuration.Name)).Id;
            await _configDataStore.SaveOrUpdateAsync(Configuration);
            _userDialogs.HideLoading();

            Cancel();
            _parameter?.OnClose?.Invoke(Configuration);
        }

        public override void Start()
        {
            base.Start();
            // A missing or wrongly typed parameter closes the screen right away and leaves the
            // reserved lists unset.
            _parameter = ClassParameter as Parameter;

            if (_parameter == null)
            {
                Cancel();
                return;
            }

            NotAllowedConfigurationNames = GetNotAllowedConfigurationNames();
            NotAllowedDescriptionNames = Enum.GetValues(typeof(global::Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration.ProfileType)).Cast<global::Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration.ProfileType>().Select(profileType => profileType.ToString()).ToList();
            // An incoming description that equals a ProfileType name is cleared through the
            // setter, so the user has to enter their own before saving.
            if (NotAllowedDescriptionNames.Contains(Description))
            {
                Description = string.Empty;
            }
        }

        /// <summary>
        /// The caller supplies this object. Configuration is edited in place, and OnClose receives
        /// it after a successful save.
        /// </summary>
        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public ContentShare Configuration { get; set; }
            public Action<ContentShare> OnClose { get; set; }
        }
    }
}
