/*
 * Runs the no-DALI-device troubleshooting sequence as a chain of steps, where each step's
 * completion decides what comes next. The sequence starts with a dimming test. If dimming fails,
 * it adds a wiring check, and if the no-DALI error is still listed after that, it adds a restart
 * step. Each branch writes a summary on the completed step and on the shared result step, and
 * completing the result step closes the view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
  [Permission(AppType.Control)]
  public class NoDaliTroubleshootingViewModel : TroubleshootingBaseViewModel
  {
    public NoDaliTroubleshootingViewModel(IControllerErrorService controllerErrorService) : base(controllerErrorService)
    {
      Title = AppResources.Troubleshooting;
      AddStep<TryDimmingStepViewModel>();
    }
    public override void Loaded()
    {
      base.Loaded();
      // Set while the view is loaded and cleared again in Cleanup, so the connection message is
      // specific to troubleshooting only while this screen is active.
      DataContainer.OnConnectionMessage = AppResources.TroubleshootingWaitToConnect;
    }

    public override Task Cleanup()
    {
      DataContainer.OnConnectionMessage = string.Empty;
      return base.Cleanup();
    }

    /// <summary>
    /// This is async void because it serves as the steps' completion callback. Any exception is
    /// only logged as a warning and is not rethrown.
    /// </summary>
    public override async void OnStepComplete(BaseStepViewModel completedStep)
    {
      try
      {
        if (completedStep is CheckWiringStepViewModel)
        {
          // Decided from the error service's current error list rather than by reading the
          // controller again.
          if (await CheckIfControllersWasFoundAsync(completedStep))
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
        }
        else if (completedStep is TryDimmingStepViewModel)
        {
          var step = (TryDimmingStepViewModel) completedStep;
          if (step.DimmingDetected)
          {
            step.DescriptionMessage = AppResources.StepResultYesICanDimm;
            ResultStepViewModel.DescriptionMessage = AppResources.StepResultYesICanDimm;

            // When the user chose to mute, the no-DALI error is muted through the error service
            // before the result text is extended with the muted note.
            if (step.WasErrorMuted)
            {
              await this._controllerErrorService.MuteErrorAsync(ErrorIndex.ErrorNoDaliDeviceDetected,true);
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
            AddStep<CheckWiringStepViewModel>();
          }
        }
        else if (completedStep is RestartStepViewModel)
        {
          // The result step is added before its text is set. Because the same ResultStepViewModel
          // instance is listed, the message assignments below still apply to it.
          ShowResult();
          if (((RestartStepViewModel) completedStep).Skipped)
          {
            completedStep.DescriptionMessage = AppResources.StepResultSkiped;
            ResultStepViewModel.DescriptionMessage = AppResources.RestartStepSkipped + "\n\n" + AppResources.ErrorNotFound;
          }
          else
          {
            // Reads the controller-errors parameter and refreshes it with GetAsync before checking
            // DaliUartNoDevice, so the restart outcome is judged on fetched data.
            var deviceErrors = (ControllerErrors)ActiveController.LiveData.GetParameter(x => x.ControllerErrors);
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
        }
        else if (completedStep is ResultStepViewModel)
        {
          Close();
        }
      }
      catch (Exception ex)
      {
        Track.TrackWarning(ex, nameof(NoDaliTroubleshootingViewModel),nameof(OnStepComplete));
      }
    }

    /// <summary>
    /// Returns true when ErrorNoDaliDeviceDetected is absent from the service's errors. Returns
    /// false when the error is present or when reading the list throws. In every case the finally
    /// block clears the step's busy flag, which re-enables its WiresCheckedCommand.
    /// </summary>
    private Task<bool> CheckIfControllersWasFoundAsync(BaseStepViewModel currentStep)
    {
      try
      {
        return Task.FromResult(!_controllerErrorService.Errors.Contains(ErrorIndex.ErrorNoDaliDeviceDetected));
      }
      catch (Exception ex)
      {
        Track.TrackWarning(ex, nameof(NoDaliTroubleshootingViewModel), nameof(CheckIfControllersWasFoundAsync));
        return Task.FromResult(false);
      }
      finally
      {
        currentStep.IsBusy = false;
      }
    }
  }
}
