/*
 * Wiring-check step in the DALI short-circuit flow that takes its title and description from
 * resources and exposes a command that ends the step.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.DaliShortcut
{
    [Permission(AppType.Control)]
    public class CheckDaliLineStepViewModel : BaseStepViewModel
    {
        private Command _wiresCheckedCommand;

        public CheckDaliLineStepViewModel(ILocalizationService localizationService) : base(localizationService)
        {
            Title = AppResources.DaliShortcutCheckWiringStepTitle;
            DescriptionMessage = AppResources.DaliShortcutCheckWiringStepTitleDescription;
        }

        /// <summary>
        /// Overridden so that every IsBusy change calls ChangeCanExecute, letting bound controls
        /// re-read whether WiresCheckedCommand is enabled.
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }

            set
            {
                base.IsBusy = value;
                WiresCheckedCommand.ChangeCanExecute();
            }
        }

        public string CheckWiresMessage => AppResources.CheckDALIline;
        /// <summary>
        /// Created on first use and then reused; it runs TerminateStep and is enabled only while
        /// IsBusy is false.
        /// </summary>
        public Command WiresCheckedCommand => _wiresCheckedCommand ?? (_wiresCheckedCommand = new Command(TerminateStep, () => { return !IsBusy; }));
    }
}
