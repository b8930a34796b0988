/*
 * Base for step-by-step troubleshooting screens. Subclasses append steps through AddStep, and each
 * step's completion routes back to the subclass's OnStepComplete, which chooses the next step. A
 * single ResultStepViewModel is created in the constructor and appended by ShowResult. Its email
 * action sends the whole step list rendered as HTML.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Plugins.Email;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting
{
  public abstract class TroubleshootingBaseViewModel : ConnectionBaseViewModel
  {
    protected readonly IControllerErrorService _controllerErrorService;

    public IList<BaseStepViewModel> Steps { get; } = new ObservableCollectionEx<BaseStepViewModel>();

    protected TroubleshootingBaseViewModel(IControllerErrorService controllerErrorService)
    {
      _controllerErrorService = controllerErrorService;
      ResultStepViewModel = new ResultStepViewModel(this.LocalizationService,SendEmailAction);
    }

    public ResultStepViewModel ResultStepViewModel { get; set; }

    private void SendEmailAction(ResultStepViewModel resultStepViewModel)
    {
      var emailServices = Mvx.Resolve<IMvxComposeEmailTask>();
      emailServices.ComposeEmail(string.Empty, string.Empty, this.Title, GetHtml(), true,AppResources.SendResult);
    }

    public abstract void OnStepComplete(BaseStepViewModel completedStep);

    /// <summary>
    /// Builds the step through the IoC container so its dependencies are injected, then hooks the
    /// completion callback before the step is listed.
    /// </summary>
    protected T AddStep<T>() where T : BaseStepViewModel
    {
      var t = Mvx.IocConstruct<T>();
      t.WhenCompleteAction = OnStepComplete;
      AddStepToList(t);
      return t;
    }

    private void AddStepToList<T>(T step) where T : BaseStepViewModel
    {
      var ms = Mvx.Resolve<IPlatformSpecificCalls>();
      // The add is posted to the main thread because Steps is bound to the UI. As a result, the
      // step may not be in Steps yet when AddStep returns.
      ms.BeginInvokeOnMainThread(() => Steps.Add(step));
    }

    private void AddStep(BaseStepViewModel step)
    {
      step.WhenCompleteAction = OnStepComplete;
      AddStepToList(step);
    }

    protected void ShowResult()
    {
      AddStep(ResultStepViewModel);
    }

    public override Task Cleanup()
    {
      // The result step is skipped in this loop and cleaned once below, whether or not ShowResult
      // ever added it.
      foreach (var step in Steps)
      {
        if (step != ResultStepViewModel)
          step.OnCleanUp();
      }

      ResultStepViewModel?.OnCleanUp();
      return base.Cleanup();
    }

    public string GetHtml()
    {
      // Starts with a single h1 heading built from Title, then appends each step's HTML in the
      // order the steps were added.
      var html = new StringBuilder($"<h1>Troubleshooting - {Title}</h1>");

      foreach (var step in Steps)
      {
        html.Append(step.GetHtml());
      }
      return html.ToString();
    }
  }
}
