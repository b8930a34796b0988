/*
 * Wiring-check step of the no-DALI-device wizard, run in two phases. It starts in the light-check
 * phase, where one of two commands records whether the lights are on and switches to the
 * cable-check phase. The recorded answer then picks whether the DALI-line or the power-line check
 * message is shown. WiresCheckedCommand ends the step and is disabled while IsBusy is true.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class CheckWiringStepViewModel : BaseStepViewModel
    {
        private bool _lightsAreOn;
        private CheckWiringStepPhases _wiringStepPhase;

        private ICommand _lightsAreOnCommand;
        private ICommand _lightsAreOffCommand;
        private Command _wiresCheckedCommand;


        public CheckWiringStepViewModel(ILocalizationService localizationService) : base(localizationService)

        {
            Title = AppResources.CheckWiringStepTitle;
            DescriptionMessage = AppResources.CheckWiringStepDescMessage;
            
            // Starting phase; the setter raises both phase flags so bindings show the light
            // question first.
            WiringStepPhase = CheckWiringStepPhases.CheckLight;

        }



        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                WiresCheckedCommand.ChangeCanExecute();
            }
        }

        public bool LightsAreOn
        {
            get => _lightsAreOn;
            set
            {
                _lightsAreOn = value;
                // Only CheckWiresMessage is re-notified because it is derived from this flag: true
                // gives the DALI-line text, false the power-line text.
                RaisePropertyChanged(nameof(CheckWiresMessage));
            }
        }

        public string CheckWiresMessage => 
            LightsAreOn ? 
                AppResources.CheckDALIline :
                AppResources.CheckPowerline;

        public bool IsCheckLightPhase => WiringStepPhase == CheckWiringStepPhases.CheckLight;

        public bool IsCheckWiringPhase => WiringStepPhase == CheckWiringStepPhases.CheckCable;

        public CheckWiringStepPhases WiringStepPhase
        {
            get => _wiringStepPhase;
            set
            {
                _wiringStepPhase = value;
                RaisePropertyChanged(nameof(IsCheckLightPhase));
                RaisePropertyChanged(nameof(IsCheckWiringPhase));
            }
        }
        

        /// <summary>
        /// Both light commands store the answer before changing phase, so the message is already
        /// correct when the cable-check phase becomes visible.
        /// </summary>
        public ICommand LightsAreOnCommand =>
            _lightsAreOnCommand = _lightsAreOnCommand ?? new Command(() =>
            {
                LightsAreOn = true;
                WiringStepPhase = CheckWiringStepPhases.CheckCable;
            });

        public ICommand LightsAreOffCommand =>
            _lightsAreOffCommand = _lightsAreOffCommand ?? new Command(() =>
            {
                LightsAreOn = false;
                WiringStepPhase = CheckWiringStepPhases.CheckCable;
            });


        /// <summary>
        /// Created on first access and cached, so IsBusy always re-queries the same command
        /// instance.
        /// </summary>
        public Command WiresCheckedCommand => _wiresCheckedCommand ??
            (_wiresCheckedCommand = new Command(TerminateStep, () => !IsBusy));
    }
}
