/*
 * Positioning guide popup shown before NFC programming, with a switch to stop it appearing again.
 * Confirm stores that choice, closes this view model through the navigation service, and then runs
 * the callback passed in BTGuidePopupParameter. OsrtupProgrammingViewModel reads the same settings
 * key and goes straight to its write popup when it is set.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Platform;
using MvvmCross.Plugin.Messenger;
using Syrovio.T4TField.Messages;
using Syrovio.T4TField.Resources;
using Plugin.Settings.Abstractions;

namespace Syrovio.T4TField.ViewModels
{
    public class PositioningGuideViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Settings key read by OsrtupProgrammingViewModel; when true, the guide is skipped.
        /// </summary>
        public const string IsPositioningGuidePopupShown = "IsPositioningGuidePopupShown";
        private readonly IMvxNavigationService _navigation;
        private readonly ISettings _settings;
        public ICommand ConfirmCommand { get; set; }
        private bool isSwitchSelected = false;
        private Func<System.Threading.Tasks.Task> _action;

        public class BTGuidePopupParameter : BaseViewModelParameter
        {
            public BTGuidePopupParameter(bool isModal) : base(isModal)
            {

            }
            public Func<System.Threading.Tasks.Task> Action { get; set; }
        }


        public PositioningGuideViewModel(ISettings settings, IMvxNavigationService navigation)
        {
            _navigation = navigation;
            _settings = settings;
            Title = AppResources.F_ProgrammingInformation;
            ConfirmCommand = new MvxCommand(OnConfirmCommand);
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
                _settings.AddOrUpdateValue(IsPositioningGuidePopupShown, true);
            }
            _navigation.Close(this);
            // The callback's Task is not awaited. A parameter without an Action makes this throw
            // NullReferenceException after the view has been closed.
            _action.Invoke();



        }

        public override void Start()
        {
            base.Start();
            // The callback must arrive through Start, because OnConfirmCommand invokes it without
            // a null check.
            _action = (ClassParameter as BTGuidePopupParameter)?.Action;
        }


    }
}
