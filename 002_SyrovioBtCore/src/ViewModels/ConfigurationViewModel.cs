/*
 * Edits a controller configuration: the passed configuration is kept as the previous one, and the
 * page works on a clone of it. Start loads the configuration and read-only state from the
 * navigation parameter. When a new configuration is being created, saving opens a modal save
 * dialog instead of the base save. Closing that dialog cancels this page and calls the parameter's
 * OnClose callback. Choosing a base profile replaces both the previous and the current
 * configuration.
 */
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Syrovio.Bt.Core.ViewModels.ConfigurationWizard;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ConfigurationViewModel : ConfigurationBaseViewModel
    {
        private SelectConfigurationViewModel.Parameter _selectConfigurationViewModelParameters;
        private ICommand _sendEmailCommand;

        #region Overrides

        public override bool HasMotionSensor { get; } = true;

        public override bool HasLightSensor { get; } = true;
        #endregion

        public ConfigurationViewModel(IConfigurationDataStore configurationDataStore) : base(configurationDataStore)
        {          
            Title = AppResources.ModifyConfiguration;
        }

        #region Properties

        public override bool IsSaveNeeded => IsConfigurationModified;

        //-------------------------- Day Light regulation ------------
        public override bool AreMinMaxTwShown => IsTunableWhiteSupported && (TwDetectionMode.Value != ControllerCommunication.BleParameters.Configuration.TwDetectionModes.NotPresent);
        public override bool IsSetManuallyButtonShown => false;
        public override bool IsAutoCalibrateShown => false;

        public override bool IsTestModeSupported => false;
        public override bool IsTestMode => false;
        #endregion

        #region commands

        public ICommand SendEmailCommand => _sendEmailCommand ?? (_sendEmailCommand = new Command(SendEmail));

        private void SendEmail()
        {
        }

        /// <summary>
        /// Save stays disabled while read-only, even when IsConfigurationModified is true.
        /// </summary>
        public override bool CanSave => !IsReadOnly && IsSaveNeeded;

        /// <summary>
        /// Shows the edit icon while read-only and the stop-edit icon while editing.
        /// </summary>
        public string EditButtonImage => IsReadOnly ? "edit.png" : "stopedit.png";

        public override bool IsDayLightRegulationValueShown => IsDimController;
        #endregion

        #region Methods

        /// <summary>
        /// The property reaches the current and previous configurations through lambdas evaluated
        /// on each use. It therefore follows later replacements made by SetCurrentConfiguration
        /// instead of holding the objects from creation time.
        /// </summary>
        protected override ConfigurationModifyProperty<T> CreateModifyProperty<T>(Expression<Func<Configuration, T>> propertyExpression,
            Expression<Func<bool>> groupProperty = null, Action<T> onUpdate = null)
        {
            var property = new ConfigurationModifyProperty<T>(() => CurrentConfiguration, () => PreviousConfiguration, propertyExpression, onUpdate);
            ConfigureModifyProperty(property, groupProperty);
            return property;
        }

        /// <summary>
        /// For a new configuration, the name is cleared before the save dialog opens, and the
        /// returned task completes at once without waiting for the dialog.
        /// </summary>
        protected override Task SaveAsync()
        {
            if (ClassParameter.IsCreatingNew)
            {
                var configuration = CurrentConfiguration;
                configuration.Name = string.Empty;
                var saveProfileViewModelParameter = new SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = configuration,
                    OnClose = OnCloseSaveAsPresetConfiguration
                };

                ShowModalViewModel<SaveConfigurationViewModel>(saveProfileViewModelParameter);
                return Task.FromResult(true);
            }
            return base.SaveAsync();
        }

        /// <summary>
        /// The configuration passed back is not used here. For a new configuration, closing the
        /// save dialog cancels this page and then notifies the caller through OnClose.
        /// </summary>
        private void OnCloseSaveAsPresetConfiguration(Configuration obj)
        {
            if (ClassParameter.IsCreatingNew)
            {
                Cancel();
                ClassParameter.OnClose?.Invoke();
            }
        }

        /// <summary>
        /// Only a new configuration can take a base profile, and the picker is limited to profiles
        /// of the current controller type.
        /// </summary>
        public override void SelectBasisConfiguration()
        {
            if (ClassParameter.IsCreatingNew)
            {
                _selectConfigurationViewModelParameters = new SelectConfigurationViewModel.Parameter(true)
                {
                    IsCurrentConfigurationShown = true,
                    Title = AppResources.Profiles,
                    OnSelect = OnSelectBaseProfileClosed,
                    ControllerType = CurrentConfiguration.Type                 
                };

                ShowModalViewModel<SelectConfigurationViewModel>(_selectConfigurationViewModelParameters);
            }
        }
        

        /// <summary>
        /// The chosen profile's configuration becomes the new baseline, and a clone of it becomes
        /// the working copy.
        /// </summary>
        private Task<bool> OnSelectBaseProfileClosed()
        {
            SetCurrentConfiguration(_selectConfigurationViewModelParameters.SelectedProfile.Configuration);
            return Task.FromResult(true);
        }


        #endregion

        #region Overrides

        public override void Start()
        {
            base.Start();
            LoadConfiguration();
        }

        /// <summary>
        /// Read-only mode also switches the title and hides the switch-on level picker.
        /// </summary>
        private void LoadConfiguration()
        {
            SetCurrentConfiguration(ClassParameter.Configuration);

            IsReadOnly = ClassParameter.IsReadOnly;
            Title = IsReadOnly ? AppResources.Configuration : AppResources.ModifyConfiguration;
            IsSwitchOnLevelPickerVisible = !IsReadOnly;
        }

        /// <summary>
        /// Previous keeps the passed reference while Current holds its Clone, so edits on the page
        /// go to the clone.
        /// </summary>
        private void SetCurrentConfiguration(Configuration configuration)
        {
            PreviousConfiguration = configuration;
            CurrentConfiguration = configuration.Clone();
        }


        #endregion
    }
}
