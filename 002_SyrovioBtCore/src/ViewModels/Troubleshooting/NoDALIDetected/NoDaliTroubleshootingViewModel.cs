/*
 * Drives the no-DALI-device troubleshooting wizard by choosing the next step each time a step
 * completes. The flow starts with the dimming test. If dimming fails, a wiring check follows, and
 * if still no device is found, a restart step is appended. Each branch writes an outcome text into
 * the completed step and, when the diagnosis ends, into ResultStepViewModel and calls ShowResult.
 * Completing the result step closes the wizard. While loaded, a wait-to-connect text is kept in
 * the shared DataContainer and cleared on cleanup.
 */
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Commands;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected
{
    [Permission(AppType.Control)]
    public class NoDaliTroubleshootingViewModel : TroubleshootingBaseViewModel
    {

        public NoDaliTroubleshootingViewModel(IControllerErrorService controllerErrorService) : base(controllerErrorService)
        {
            Title = AppResources.Troubleshooting;

            // First step.
            AddStep<TryDimmingStepViewModel>();
        }

        /// <inheritdoc />
        public override void Loaded()
        {
            base.Loaded();
            // Set after base.Loaded and kept for as long as the wizard is loaded; Cleanup resets
            // it to an empty string.
            DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToConnect;
        }


        /// <inheritdoc />
        public override Task Cleanup()
        {
            DataContainer.OnConnectionMessage = string.Empty;
            return base.Cleanup();
        }

        /// <inheritdoc />
        public override async void OnStepComplete(BaseStepViewModel completedStep)
        {
            // Because this handler is async void and nothing awaits it, exceptions from any
            // branch, including the awaited service calls, are caught and logged here.
            try
            {
                switch (completedStep)
                {
                    case CheckWiringStepViewModel _:
                        // A device counts as found when the controller error service no longer
                        // lists the no-DALI-device error; found ends the wizard with a result,
                        // otherwise the restart step is appended.
                        var found = await CheckIfControllersWasFoundAsync(completedStep);
                        if (found)
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultDeviceFoundAfterWiringCheck;
                            ResultStepViewModel.DescriptionMessage = AppResources.ResultDeviceFoundAfterWiringCheck;
                            ShowResult();
                        }
                        else
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultNoDeviceAfterWiringCheck;
                            AddStep<RestartStepViewModel>();
                        }

                        break;
                    case TryDimmingStepViewModel tryDimmingStepViewModel:
                        // Dimming works: the wizard ends with a result. No dimming: the wiring
                        // check is appended instead.
                        if (tryDimmingStepViewModel.DimmingDetected)
                        {
                            tryDimmingStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;
                            ResultStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;
                            // The mute is sent to the controller only if the user chose it in the
                            // dimming step; either way a muted or not-muted note is appended after
                            // a blank line.
                            if (tryDimmingStepViewModel.WasErrorMuted)
                            {
                                await _controllerErrorService.MuteErrorAsync(ErrorIndex.ErrorNoDaliDeviceDetected, true);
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
                            tryDimmingStepViewModel.DescriptionMessage = AppResources.StepResultNoICantDimm;
                            AddStep<CheckWiringStepViewModel>();
                        }
                        break;

                    case RestartStepViewModel restartStepViewModel:
                        // ShowResult is called first, then the restart outcome is written into
                        // both the restart step and the result step.
                        ShowResult();
                        if (restartStepViewModel.Skipped)
                        {
                            completedStep.DescriptionMessage = AppResources.StepResultSkiped;
                            ResultStepViewModel.DescriptionMessage = $"{AppResources.RestartStepSkipped}\n\n{AppResources.ErrorNotFound}";
                        }
                        else
                        {
                            // Refreshes the controller error parameter with GetAsync before
                            // reading its DaliUartNoDevice flag, which decides whether the reboot
                            // brought a device back.
                            var deviceErrors = (ControllerErrors) ActiveController.LiveData.GetParameter<byte>(x => x.ControllerErrors);
                            await deviceErrors.GetAsync(false);
                            if (deviceErrors.DaliUartNoDevice)
                            {
                                completedStep.DescriptionMessage = AppResources.StepResultNoDeviceAfterRestart;
                                ResultStepViewModel.DescriptionMessage = AppResources.ResultNoDeviceFoundAfterRestart;
                            }
                            else
                            {
                                completedStep.DescriptionMessage = AppResources.StepResultDeviceFoundAfterRestart;
                                ResultStepViewModel.DescriptionMessage = AppResources.ResultDeviceFoundAfterRestart;
                            }

                        }

                        break;

                    // Completing the result step closes the whole wizard.
                    case ResultStepViewModel resultStepViewModel:
                        await Close();
                        break;
                }
            }
            catch (System.Exception e)
            {
                Track.TrackWarning(e, nameof(NoDaliTroubleshootingViewModel), nameof(OnStepComplete));
            }
        }

       

        /// <summary>
        /// Synchronous check wrapped in a Task. It returns true when ErrorNoDaliDeviceDetected is
        /// absent from the error list, and false when it is present or reading the list throws. The
        /// finally block clears the step's IsBusy in every case; for the wiring step this
        /// re-evaluates WiresCheckedCommand.
        /// </summary>
        private Task<bool> CheckIfControllersWasFoundAsync(BaseStepViewModel currentStep)
        {
            try
            {
                return Task.FromResult(!_controllerErrorService.Errors.Contains(ErrorIndex.ErrorNoDaliDeviceDetected));
            }
            catch (System.Exception e)
            {
                Track.TrackWarning(e, nameof(NoDaliTroubleshootingViewModel), nameof(CheckIfControllersWasFoundAsync));
            }
            finally
            {
                currentStep.IsBusy = false;
            }

            return Task.FromResult(false);
        }
    }
}
