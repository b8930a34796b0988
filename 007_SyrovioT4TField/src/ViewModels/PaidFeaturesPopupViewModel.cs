/*
 * Popup offering a paid feature with a "don't show again" switch. Start takes the title and a
 * callback from BlankDriversPopupParameter. Confirm and disable both store the shown flag when the
 * switch is on and close the popup; only confirm then runs the callback.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Platform;
using MvvmCross.Plugin.Messenger;
using Syrovio.T4TField.Resources;
using Syrovio.T4TField.Events;
using Plugin.Settings.Abstractions;

namespace Syrovio.T4TField.ViewModels
{
    public class PaidFeaturesPopupViewModel : ConnectionBaseViewModel
    {
        private readonly ISettings _settings;
        /// <summary>
        /// Set only in Start; if the parameter carried no Action, OnConfirmCommand throws
        /// NullReferenceException.
        /// </summary>
        private Func<System.Threading.Tasks.Task> _action;
        /// <summary>
        /// Settings key set to true when the user turns the switch on before closing.
        /// </summary>
        public const string IsPaidFeaturesPopupViewModelPopupShown = "IsPaidFeaturesPopupViewModelPopupShownShown";

        public ICommand ConfirmCommand { get; set; }
        public ICommand DisableCommand { get; set; }
        public class BlankDriversPopupParameter : BaseViewModelParameter
        {
            public BlankDriversPopupParameter(bool isModal) : base(isModal)
            {

            }
            public string Title { get; set; }
            public Func<System.Threading.Tasks.Task> Action { get; set; }
        }

        private bool isSwitchSelected = false;

        public PaidFeaturesPopupViewModel(ISettings settings)
        {
            _settings = settings;
            Title = AppResources.F_PaidFeature;
            ConfirmCommand = new MvxCommand(OnConfirmCommand);
            DisableCommand = new MvxCommand(OnDisableCommand);
        }

        public bool IsSwitchSelected
        {
            get { return isSwitchSelected; }
            set
            {
                isSwitchSelected = value;
                RaisePropertyChanged(nameof(IsSwitchSelected));
            }
        }

        private void OnConfirmCommand()
        {
            if (IsSwitchSelected)
            {
                settings.AddOrUpdateValue(IsPaidFeaturesPopupViewModelPopupShown, true);
            }
            ClosePopup();
            // Runs after the pop is requested. Neither the pop nor the returned Task is awaited,
            // so the action starts while the popup is closing.
            _action.Invoke();
        }

        private void OnDisableCommand()
        {
            if (IsSwitchSelected)
            {
                settings.AddOrUpdateValue(IsPaidFeaturesPopupViewModelPopupShown, true);
            }
            ClosePopup();
        }


        /// <summary>
        /// Only exceptions thrown synchronously by PopAsync are caught, because the returned task
        /// is not awaited.
        /// </summary>
        void ClosePopup()
        {
            try
            {
                Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
            }
            catch (Exception) { };

        }

        public override void Start()
        {
            base.Start();
            // Replaces the constructor's title, and becomes null when the parameter is missing or
            // of another type.
            Title = (ClassParameter as BlankDriversPopupParameter)?.Title;
            _action = (ClassParameter as BlankDriversPopupParameter)?.Action;
        }
    }
}
