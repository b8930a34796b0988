/*
 * A modal step that names, describes and stores a Configuration handed in through its Parameter.
 * Start reads that parameter, closes the view at once if there is none, and builds the lists of
 * reserved names and descriptions. The Name and Description setters, and the two prompt commands
 * that feed them, edit the Configuration object in place. SaveCommand runs SaveConfigurationAsync,
 * which refuses an empty or reserved name or a reserved description, asks before overwriting when
 * the store will not take a plain save, and otherwise inserts. After a successful save it closes
 * the view and hands the configuration to the caller's OnClose.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.ConfigurationWizard
{
    public class SaveConfigurationViewModel : ConnectionBaseViewModel
    {
        private readonly IConfigurationDataStore _configDataStore;
        /// <summary>
        /// Set in Start; every Configuration-backed member dereferences it, so none of them can be
        /// read before Start has run.
        /// </summary>
        private Parameter _parameter;
        /// <summary>
        /// Kept so that SaveConfigurationAsync can call ChangeCanExecute on the same instance the
        /// view is bound to.
        /// </summary>
        private Command _saveCommand;

        public SaveConfigurationViewModel(IConfigurationDataStore configDataStore)
        {
            _configDataStore = configDataStore;

            Title = AppResources.SaveConfigurationAs;
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }

            public Configuration Configuration { get; set; }

            public Action<Configuration> OnClose { get; set; }
        }

        /// <summary>
        /// The caller's object is edited directly, so the caller's reference already holds any name
        /// or description change, even when the save is refused or declined.
        /// </summary>
        private Configuration Configuration => _parameter.Configuration;

        public string Name
        {
            get { return Configuration.Name; }

            set
            {
                var currentProfileName = Configuration.Name;
                // An unchanged value skips normalization and the change notification.
                if (currentProfileName == value)
                    return;

                // Whatever NormalizeNameString returns from the old and new values is what gets
                // stored and raised, so it may differ from the typed text.
                currentProfileName = global::Syrovio.Bt.Core.Utils.Utils.NormalizeNameString(currentProfileName, value);

                Configuration.Name = currentProfileName;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public bool IsNameValid => true;

        public string Description
        {
            get { return Configuration.Description; }

            set
            {
                var currentProfileDescription = Configuration.Description;
                if (currentProfileDescription == value)
                    return;

                currentProfileDescription = Utils.Utils.NormalizeDescriptionString(currentProfileDescription, value);

                Configuration.Description = currentProfileDescription;
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Filled in Start from the preset names. The check uses List.Contains, which compares
        /// ordinally and with case sensitivity, so a name that differs from a preset only in case
        /// passes.
        /// </summary>
        private List<string> NotAllowedConfigurationNames { get; set; }

        /// <summary>
        /// Holds the name of each ProfileType member. A description equal to one of them is refused
        /// on save and cleared in Start.
        /// </summary>
        private List<string> NotAllowedDescriptionNames { get; set; }

        public ICommand SaveCommand
        {
            get
            {
                // The command cannot run while IsBusy is set. Command does not requery this on its
                // own, so SaveConfigurationAsync calls ChangeCanExecute after each IsBusy change.
                return _saveCommand ?? (_saveCommand = new Command(async () => await SaveConfigurationAsync(),
                           () => !IsBusy));
            }
        }

        public ICommand ChangeNameCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var config = new PromptConfig
                    {
                        Text = Name,
                        Title = AppResources.Name,
                        CancelText = AppResources.Cancel,
                        InputType = InputType.Name,
                        OkText = AppResources.Ok,
                        Message = AppResources.AddNameMessage,
                        Placeholder = AppResources.NamePlaceHolder
                    };

                    // The edited text is applied only when RequestInputAsync returns true, and it
                    // goes through the Name setter, so it is normalized and raised.
                    if (await InputUtils.RequestInputAsync(UserDialogs, config, 16))
                    {
                        Name = config.Text;
                    }
                });
            }
        }

        public ICommand ChangeDescriptionCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var config = new PromptConfig
                    {
                        Text = Description,
                        Title = AppResources.Description,
                        CancelText = AppResources.Cancel,
                        InputType = InputType.Default,
                        OkText = AppResources.Ok,
                        Message = AppResources.AddDescriptionMessage,
                        Placeholder = AppResources.DescriptionPlaceHolder
                    };

                    // As with the name, accepted text passes through the Description setter for
                    // normalization; the limit argument here is 64 instead of 16.
                    if (await InputUtils.RequestInputAsync(UserDialogs, config, 64))
                    {
                        Description = config.Text;
                    }
                });
            }
        }

        public bool IsModal => true;

        private List<string> GetNotAllowedConfigurationNames()
        {
            IEnumerable<string> GetNamesOfLocalizedString(Configuration configuration)
            {
                // Both the stored key and its localized text are reserved, so a user configuration
                // cannot take a preset's name in either form.
                return new[] { configuration.Name, LocalizationService.GetString(configuration.Name) };
            }

            // Only presets of the same Type as the configuration being saved contribute names.
            var result = _configDataStore.GetPresetConfigurations(Configuration.Type)
                .SelectMany(GetNamesOfLocalizedString).ToList();

            return result;
        }

        private async Task SaveConfigurationAsync()
        {
            try
            {
                // Guards against a second run starting before the disabled state reaches the
                // button.
                if (IsBusy)
                    return;

                IsBusy = true;
                _saveCommand?.ChangeCanExecute();

                // An exception thrown here skips all of the checks below and ends in the catch,
                // which shows the generic save error.
                Configuration.ProfileImportSanityCheck();
                string warningMessage = null;

                // The checks run in order and the first match wins. For example, an empty name
                // reports the mandatory-field error even when the description is also reserved.
                if (Name == string.Empty)
                {
                    warningMessage = AppResources.MandatoryFieldsError;
                }
                else if (NotAllowedConfigurationNames.Contains(Name))
                {
                    warningMessage = AppResources.NotAllowedConfigurationName;
                }
                else if (NotAllowedDescriptionNames.Contains(Description))
                {
                    warningMessage = AppResources.NotAllowedConfigurationDescription;
                }
                else if (!await _configDataStore.CanSaveAsync(Configuration))
                {
                    //Requesting confirmation
                    var overwriteProfile =
                        await UserDialogs.ConfirmAsync(AppResources.OverwriteConfiguration,
                            AppResources.NameAlreadyExists,
                            AppResources.Yes,
                            AppResources.No);

                    // If the user declines, nothing is saved, the view stays open and
                    // warningMessage stays null, so no alert follows.
                    if (overwriteProfile)
                        await OverwriteConfiguration();
                }
                else
                {
                    // If InsertAsync throws, the catch hides this loading indicator.
                    UserDialogs.ShowLoading(AppResources.PleaseWait);
                    
                    await _configDataStore.InsertAsync(Configuration);
                    
                    UserDialogs.HideLoading();

                    // The view is closed first, and then OnClose receives the stored
                    // configuration.
                    await Cancel();

                    _parameter?.OnClose?.Invoke(Configuration);
                }

                // Alerts are shown only for the validation refusals above.
                if (warningMessage != null)
                {
                    await UserDialogs.AlertAsync(warningMessage);
                }
            }
            catch (Exception exception)
            {
                UserDialogs.HideLoading();
                Track.TrackError(exception, GetType().Name);
                await UserDialogs.ShowErrorDialogAsync(AppResources.SaveConfigurationError);
            }
            finally
            {
                // Runs after success, refusal or failure, so the save button is enabled again in
                // every case.
                IsBusy = false;

                _saveCommand?.ChangeCanExecute();
            }
        }

        private async Task OverwriteConfiguration()
        {
            UserDialogs.ShowLoading(AppResources.PleaseWait);

            //We must update it before Add or Update profile 
            Configuration profile = Configuration;
            // Loads the stored entry that has the same name and copies its Id, so
            // SaveOrUpdateAsync targets that record. Any exception here reaches the caller's catch
            // while the loading indicator is still showing.
            var oldProfile = await _configDataStore.LoadAsync(Configuration.Name);
            profile.Id = oldProfile.Id;

            await _configDataStore.SaveOrUpdateAsync(Configuration);

            UserDialogs.HideLoading();

            await Cancel();

            _parameter?.OnClose?.Invoke(Configuration);
        }

        public override void Start()
        {
            base.Start();

            _parameter = ClassParameter as Parameter;

            // With no usable Parameter the view closes without building the reserved lists.
            if (_parameter == null)
            {
                Cancel();
                return;
            }

            NotAllowedConfigurationNames = GetNotAllowedConfigurationNames();
            NotAllowedDescriptionNames = Enum.GetValues(typeof(ProfileType)).Cast<ProfileType>().Select(profileType => profileType.ToString()).ToList();

            // Clears a description that came in equal to a ProfileType name, which the save check
            // would otherwise refuse.
            if (NotAllowedDescriptionNames.Contains(Description))
                Description = string.Empty;
        }
    }
}
