/*
 * Drives the DALI short-circuit troubleshooting wizard, starting with a dimming test step and
 * reacting to each completed step. If the user can dim, it optionally mutes the DaliShortCut error
 * and then shows the result. If not, it adds the wiring-check step, whose completion re-checks the
 * error through the controller error service before the result is shown. Completing the result
 * step closes the wizard.
 */
using System;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.DaliShortcut
{
    [Permission(AppType.Control)]
    internal class DaliShortcutTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public DaliShortcutTroubleshootingViewModel(IControllerErrorService controllerErrorService) : base(controllerErrorService)
        {
            Title = AppResources.Troubleshooting;
            AddStep<TryDimmingStepViewModel>();
        }

        /// <summary>
        /// Runs as async void, so nothing awaits it; every exception is caught here and logged,
        /// then the result is shown, and a failure of that attempt is only logged.
        /// </summary>
        public override async void OnStepComplete(BaseStepViewModel completedStep)
        {
            try
            {
                if (completedStep is CheckDaliLineStepViewModel)
                {
                    // The error is read again after the wiring check: if it is still present the
                    // not-solved message is used, and if it is absent the solved one is.
                    if (_controllerErrorService.IsErrorPresent(ErrorIndex.DaliShortCut))
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultShortCutNotSolvedCheck;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultShortCutNotSolvedCheck;
                        ShowResult();
                    }
                    else
                    {
                        completedStep.DescriptionMessage =
                            AppResources.StepResultShortCutSolvedAfterWiringCheck;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultShortCutSolvedAfterWiringCheck;
                        ShowResult();
                    }
                }
                else if (completedStep is TryDimmingStepViewModel)
                {
                    if (((TryDimmingStepViewModel)completedStep).DimmingDetected)
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultYesICanDimm;
                        ResultStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;

                        if (((TryDimmingStepViewModel)completedStep).WasErrorMuted)
                        {
                            // Awaited before the muted text is appended; if muting throws, the
                            // catch shows a result carrying only the StepResultYesICanDimm
                            // message.
                            await _controllerErrorService.MuteErrorAsync(ErrorIndex.DaliShortCut, true);
                            ResultStepViewModel.DescriptionMessage += "\n\n" + AppResources.ErrerMutedResultMessage;
                        }
                        else
                        {
                            ResultStepViewModel.DescriptionMessage += "\n\n" + AppResources.ErrorNotMutedResultMessage;
                        }
                        ShowResult();
                    }
                    else
                    {
                        completedStep.DescriptionMessage = AppResources.StepResultNoICantDimm;
                        // No result is shown yet; the wiring-check step is appended instead, and
                        // its completion is handled by the first branch.
                        AddStep<CheckDaliLineStepViewModel>();
                    }
                }
                else if (completedStep is ResultStepViewModel)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                try
                {
                    ShowResult();
                }
                catch (Exception showEx)
                {
                    System.Diagnostics.Debug.WriteLine(showEx);
                }
            }
        }
    }
}
