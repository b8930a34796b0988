/*
 * Base for troubleshooting screens that build a list of step view models and end with a shared
 * result step. A subclass calls AddStep to create a step from the IoC container. The step's
 * completion is wired to the subclass's OnStepComplete, and the step is appended to Steps on the
 * main thread. ShowResult appends the result step the same way, and its email action sends the
 * HTML built from every step.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Plugin.Email;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.Troubleshooting.NoDALIDetected;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting
{
    public abstract class TroubleshootingBaseViewModel : ConnectionBaseViewModel
    {
        protected readonly IControllerErrorService _controllerErrorService;
        public IList<BaseStepViewModel> Steps { get; } = new ObservableCollectionEx<BaseStepViewModel>();

        protected TroubleshootingBaseViewModel(IControllerErrorService controllerErrorService)
        {
            _controllerErrorService = controllerErrorService;
            // Created once per view model; ShowResult adds this same instance to Steps instead of
            // a new one.
            ResultStepViewModel = new ResultStepViewModel(LocalizationService, SendEmailAction);
        }

        public ResultStepViewModel ResultStepViewModel  { get; set; }

        private void SendEmailAction(ResultStepViewModel resultStepViewModel)
        {
            var composeEmailTask = ServiceUtils.GetService<IMvxComposeEmailTask>();

            composeEmailTask.ComposeEmail(string.Empty,
                string.Empty,
                Title, 
                GetHtml(),
                true,
                AppResources.SendResult);
        }

        protected T AddStep<T>() where T : BaseStepViewModel
        {
            var result = MvvmCross.Mvx.IoCProvider.IoCConstruct<T>();
            result.WhenCompleteAction = OnStepComplete;
            AddStepToList(result);
            return result;
        }

        private void AddStepToList<T>(T step) where T : BaseStepViewModel
        {
            // The add is posted to the main thread, so the bound collection is only changed there,
            // and Steps may not yet hold the step when AddStep returns.
            ServiceUtils.GetService<IPlatformSpecificCalls>().BeginInvokeOnMainThread(() => Steps.Add(step));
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
            // The result step is skipped here and cleaned up once below, so it is not cleaned
            // twice after ShowResult has put it in Steps.
            foreach (var item in Steps)
                if(item != ResultStepViewModel)
                    item.OnCleanUp();

            ResultStepViewModel?.OnCleanUp();

            return base.Cleanup();
        }

        public string GetHtml()
        {
            StringBuilder stringBuilder = new StringBuilder($"<h1>Troubleshooting - { Title }</h1>");
            foreach (var item in Steps)
                stringBuilder.Append(item.GetHtml());

            return stringBuilder.ToString();
        }

        public abstract void OnStepComplete(BaseStepViewModel completedStep);

    }
}
