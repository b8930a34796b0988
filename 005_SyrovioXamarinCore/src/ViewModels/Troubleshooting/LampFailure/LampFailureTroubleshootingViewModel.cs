/*
 * Troubleshooting view model that passes the controller error service to
 * TroubleshootingBaseViewModel; its constructor adds no steps and its OnStepComplete override is
 * empty, so step completion triggers no action in this class.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.LampFailure
{
    [Permission(AppType.Control)]
    internal class LampFailureTroubleshootingViewModel : TroubleshootingBaseViewModel
    {        
        public LampFailureTroubleshootingViewModel(IControllerErrorService controllerErrorService) : base(controllerErrorService)
        {
        }

        public override void OnStepComplete(BaseStepViewModel completedStep)
        {
        }
    }
}
