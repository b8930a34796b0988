/*
 * Runs the DALI short-circuit troubleshooting flow. It starts with a dimming test step, adds a
 * wiring-check step only when dimming fails, and ends on the shared result step. The step outcomes
 * and a fresh query of the controller error service decide the result text. A muted error is sent
 * to the controller before the result is shown.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Utils;
using System;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.DaliShortcut
{
    [Permission(AppType.Control)]
    class DaliShortcutTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public DaliShortcutTroubleshootingViewModel(IControllerErrorService controllerErrorService) : base(controllerErrorService)
        {
            Title = AppResources.Troubleshooting;
            AddStep<TryDimmingStepViewModel>();
        }

        /// <summary>
        /// This method is async void, so the catch below is the only place where failures from the
        /// error service or from Close come out. They are shown as an alert with the exception
        /// message.
        /// </summary>
        public async override void OnStepComplete(BaseStepViewModel completedStep)
        {
            try
            {
                switch (completedStep)
                {
                    case CheckDaliLineStepViewModel _:
                        // Re-reads the error state after the user has checked the wiring. The
                        // result is shown either way, and only the message differs.
                        if (!_controllerErrorService.IsErrorPresent(ErrorIndex.DaliShortCut))
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultShortCutSolvedAfterWiringCheck;
                            ResultStepViewModel.DescriptionMessage = AppResources.StepResultShortCutSolvedAfterWiringCheck;
                            ShowResult();
                        }
                        else
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultShortCutNotSolvedCheck;
                            ResultStepViewModel.DescriptionMessage = AppResources.StepResultShortCutNotSolvedCheck;
                            ShowResult();
                        }
                        break;
                    case TryDimmingStepViewModel _:
                        TryDimmingStepViewModel tryDimmingStepViewModel = (TryDimmingStepViewModel)completedStep;
                        if (tryDimmingStepViewModel.DimmingDetected)
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultYesICanDimm;
                            ResultStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;

                            // The mute is sent to the controller and its note appended only when
                            // the user chose it in the dimming step. Otherwise the not-muted note
                            // is appended.
                            if (tryDimmingStepViewModel.WasErrorMuted)
                            {
                                await _controllerErrorService.MuteErrorAsync(ErrorIndex.DaliShortCut, true);
                                ResultStepViewModel.DescriptionMessage += $"\n\n{AppResources.ErrerMutedResultMessage}";
                            }
                            else
                            {
                                ResultStepViewModel.DescriptionMessage += $"\n\n{AppResources.ErrorNotMutedResultMessage}";
                            }

                            ShowResult();
                        }
                        else
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultNoICantDimm;

                            // No result yet, so the flow continues with the wiring check, whose
                            // completion is handled by the first case.
                            AddStep<CheckDaliLineStepViewModel>();
                        }
                        break;
                    case ResultStepViewModel _:
                        // Completing the result step closes the whole flow. Step types not listed
                        // here are ignored.
                        await Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Alert(ex.Message);
            }
        }
    }
}
