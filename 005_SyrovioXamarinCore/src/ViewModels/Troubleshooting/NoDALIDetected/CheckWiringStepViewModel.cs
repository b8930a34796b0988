/*
 * Drives a two-phase wiring check inside a troubleshooting flow. The step starts in the
 * light-check phase, and either lights command records the user's answer and switches to the cable
 * phase. In that phase CheckWiresMessage picks the power-line or the DALI-line hint based on that
 * answer. WiresCheckedCommand ends the step through TerminateStep and is disabled while the step
 * is busy.
 */
using System.Windows.Input;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected
{
  [Permission(AppType.Control)]
  public class CheckWiringStepViewModel : BaseStepViewModel
  {
    private bool _lightsAreOn;
    private CheckWiringStepPhases _wiringStepPhase;
    private ICommand _lightsAreOnCommand;
    private ICommand _lightsAreOffCommand;
    private Command _wiresCheckedCommand = null;

    public CheckWiringStepViewModel(ILocalizationService localizationService) : base(localizationService)
    {
      Title = AppResources.CheckWiringStepTitle;
      DescriptionMessage = AppResources.CheckWiringStepDescMessage;
      WiringStepPhase = CheckWiringStepPhases.CheckLight;
    }

    /// <summary>
    /// Overridden so every busy change re-evaluates WiresCheckedCommand's CanExecute. Reading the
    /// property here also creates the command lazily if it does not exist yet.
    /// </summary>
    public override bool IsBusy
    {
      get { return base.IsBusy; }
      set
      {
        base.IsBusy = value;
        WiresCheckedCommand.ChangeCanExecute();
      }
    }


    /// <summary>
    /// Only CheckWiresMessage is notified, because it is the only derived property that depends on
    /// this flag.
    /// </summary>
    public bool LightsAreOn
    {
      get { return _lightsAreOn; }
      set
      {
        _lightsAreOn = value;
        RaisePropertyChanged("CheckWiresMessage");
      }
    }

    public string CheckWiresMessage
    {
      get
      {
        if (!LightsAreOn)
        {
          return AppResources.CheckPowerline;
        }
        else
        {
          return AppResources.CheckDALIline;
        }
      }
    }

    public bool IsCheckLightPhase { get { return WiringStepPhase == CheckWiringStepPhases.CheckLight; } }

    public bool IsCheckWiringPhase
    {
      get { return WiringStepPhase == CheckWiringStepPhases.CheckCable; }
    }

    /// <summary>
    /// Raises both phase flags on every set, so the view can swap between the light question and
    /// the cable instructions.
    /// </summary>
    public CheckWiringStepPhases WiringStepPhase
    {
      get { return _wiringStepPhase; }
      set
      {
        _wiringStepPhase = value;
        RaisePropertyChanged(nameof(IsCheckLightPhase));
        RaisePropertyChanged(nameof(IsCheckWiringPhase));
      }
    }


    public ICommand LightsAreOnCommand
    {
      get
      {
        // Created once and cached. Both answers lead to the cable phase and differ only in which
        // hint CheckWiresMessage shows.
        _lightsAreOnCommand = _lightsAreOnCommand ?? (new Command(() =>
        {
          LightsAreOn = true;
          WiringStepPhase = CheckWiringStepPhases.CheckCable;
        }));

        return _lightsAreOnCommand;
      }
    }

    public ICommand LightsAreOffCommand
    {
      get
      {
        _lightsAreOffCommand = _lightsAreOffCommand ?? (new Command(() =>
        {
          LightsAreOn = false;
          WiringStepPhase = CheckWiringStepPhases.CheckCable;
        }));
        return _lightsAreOffCommand;
      }
    }

    public Command WiresCheckedCommand
    {
      // Lazily created. TerminateStep can run only while IsBusy is false, and the owning flow
      // clears IsBusy after it has evaluated the step.
      get { return _wiresCheckedCommand ?? (_wiresCheckedCommand = new Command(TerminateStep, () => { return !IsBusy; })); }
    }
  }
}
