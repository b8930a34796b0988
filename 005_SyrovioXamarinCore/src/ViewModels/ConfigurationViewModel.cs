/*
 * Configuration editor screen. It keeps the configuration it was given as the previous copy and
 * edits a clone of it as the current copy. The current copy is replaced either when the screen
 * starts or when a base profile is picked from a modal list. Saving either goes through the base
 * class or, when a new configuration is being created, opens a modal that saves it as a preset.
 * Its motion and light sensor, test mode and manual or auto calibration flags are fixed here
 * instead of coming from the controller.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
	using System;
	using System.Linq.Expressions;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Acr.UserDialogs;
	using Common;
	using ControllerCommunication.Controller.Configuration;
	using Contracts.Persistence;
	using Resources;
	using Utils;
	using ViewModels.ConfigurationWizard;
	using global::Xamarin.Forms;

	public class ConfigurationViewModel : ConfigurationBaseViewModel
    {
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
        private ICommand _sendEmailCommand;

        public override bool HasMotionSensor { get; } = true;

        public override bool HasLightSensor { get; } = true;

        public ConfigurationViewModel(IUserDialogs userDialogs, 
			IConfigurationDataStore configurationDataStore)
			: base(userDialogs, configurationDataStore)
		{
			Title = AppResources.ModifyConfiguration;
		}

        public override bool IsSaveNeeded => this.IsConfigurationModified;

        /// <summary>
        /// The min/max tunable-white fields appear only when tunable white is supported and the
        /// detection mode value is non-zero.
        /// </summary>
        public override bool AreMinMaxTwShown => this.SupportsTunableWhite && this.TwDetectionMode.Value != 0;

        public override bool IsSetManuallyButtonShown => false;

        public override bool IsAutoCalibrateShown => false;
        
        public override bool IsTestModeSupported => false;

        public override bool IsTestMode => false;
	    public ICommand SendEmailCommand => this._sendEmailCommand ?? (this._sendEmailCommand = new Command(this.SendEmail));

	    private void SendEmail()
        {
        }

        public override bool CanSave => !this.IsReadOnly && this.IsSaveNeeded;
        
        /// <summary>
        /// Read-only mode shows the edit icon; while editing, it shows the stop-edit icon.
        /// </summary>
        public string EditButtonImage => this.IsReadOnly ? "edit.png" : "stopedit.png";

        public override bool IsDayLightRegulationValueShown => this.IsDimController;

        protected override ConfigurationModifyProperty<T> CreateModifyProperty<T>(
            Expression<Func<Configuration, T>> propertyExpression, 
            Expression<Func<bool>> groupProperty = null, 
            Action<T> onUpdate = null)
        {
            // The property gets lambdas rather than the configuration objects themselves. That way
            // it always reads whatever current and previous configurations are set at the moment,
            // even after SetCurrentConfiguration replaces both.
            var property = new ConfigurationModifyProperty<T>(
                () => this.CurrentConfiguration, 
                () => this.PreviousConfiguration, 
                propertyExpression, 
                onUpdate);

            this.ConfigureModifyProperty(property, groupProperty);

            return property;
        }

        protected override Task SaveAsync()
        {
            // When a new configuration is being created, nothing is saved here. The edited clone's
            // name is blanked and a save modal is opened, and a task that is already complete is
            // returned, so the caller does not wait for the modal.
            if (this.ClassParameter.IsCreatingNew)
            {
                var config = this.CurrentConfiguration;
                // This changes only the edited clone; the previous configuration keeps its name.
                config.Name = string.Empty;

                var parameter = new SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = config,
                    OnClose = this.OnCloseSaveAsPresetConfiguration
                };
                this.ShowModalViewModel<SaveConfigurationViewModel>(parameter);
                return Task.FromResult(true);
            }

            return base.SaveAsync();
        }

        private void OnCloseSaveAsPresetConfiguration(Configuration obj)
        {
            // The closed configuration argument is not used. When creating new, this screen is
            // cancelled, and then the creator's close callback runs.
            if (this.ClassParameter.IsCreatingNew)
            {
                this.Cancel();
                this.ClassParameter.OnClose?.Invoke();
            }
        }


        public override void SelectBasisConfiguration()
        {
            // A base profile can only be picked while creating a new configuration; otherwise the
            // call does nothing.
            if (this.ClassParameter.IsCreatingNew)
            {
                // The parameter is kept in a field so that OnSelectBaseProfileClosed can read the
                // profile selected in the modal.
                this._selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
                {
                    IsCurrentConfigurationShown = true,
                    Title = AppResources.Profiles,
                    OnSelect = this.OnSelectBaseProfileClosed,
                    ControllerType = this.CurrentConfiguration.Type
                };
                this.ShowModalViewModel<SelectConfigurationViewModel>(this._selectConfigurationViewModelParameters);
            }
        }

        private Task<bool> OnSelectBaseProfileClosed()
        {
            // The picked profile becomes the new baseline, and a fresh clone of it becomes the
            // editable copy.
            this.SetCurrentConfiguration(this._selectConfigurationViewModelParameters.SelectedProfile.Configuration);
            return Task.FromResult(true);
        }
        
        public override void Start()
        {
            base.Start();
            this.LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            this.SetCurrentConfiguration(this.ClassParameter.Configuration);
            this.IsReadOnly = this.ClassParameter.IsReadOnly;

            // A read-only view gets the plain title and hides the switch-on level picker.
            this.Title = this.IsReadOnly ? AppResources.Configuration : AppResources.ModifyConfiguration;
            this.IsSwitchOnLevelPickerVisible = !this.IsReadOnly;
        }

        private void SetCurrentConfiguration(Configuration configuration)
        {
            // Edits go to the clone, while the original stays as the reference for detecting
            // changes.
            this.PreviousConfiguration = configuration;
            this.CurrentConfiguration = configuration.Clone();
        }
    }
}
