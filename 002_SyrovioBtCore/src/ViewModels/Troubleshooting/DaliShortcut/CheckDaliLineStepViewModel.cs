/*
 * Wiring-check step for the DALI shortcut wizard. It shows a title, a description and a
 * check-the-DALI-line prompt. The step ends through WiresCheckedCommand, which stays disabled
 * while the step is busy.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.DaliShortcut
{
    [Permission(AppType.Control)]
    public class CheckDaliLineStepViewModel : BaseStepViewModel
    {

        private Command _wiresCheckedCommand;


        public CheckDaliLineStepViewModel(ILocalizationService localizationService) : base(localizationService)
        {
            DescriptionMessage = AppResources.DaliShortcutCheckWiringStepTitleDescription;
            Title = AppResources.DaliShortcutCheckWiringStepTitle;

        }



        /// <summary>
        /// Every IsBusy change re-queries WiresCheckedCommand's CanExecute, so bound controls never
        /// keep a stale enabled state.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                WiresCheckedCommand.ChangeCanExecute();
            }
        }
        

        public string CheckWiresMessage => AppResources.CheckDALIline;


        public Command WiresCheckedCommand => _wiresCheckedCommand ??
            (_wiresCheckedCommand = new Command(TerminateStep, () => !IsBusy));
    }
}
