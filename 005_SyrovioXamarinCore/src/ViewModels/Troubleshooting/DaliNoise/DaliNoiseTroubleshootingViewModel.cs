/*
 * Troubleshooting view model that only forwards the controller error service to
 * TroubleshootingBaseViewModel; its constructor adds no steps and its OnStepComplete override has
 * an empty body, so completed steps are not acted on here.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.ViewModels.Troubleshooting.NoDALIDetected;
using Syrovio.Xamarin.Core.Utils;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.Troubleshooting.DaliNoise
{
    [Permission(AppType.Control)]
    internal class DaliNoiseTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public DaliNoiseTroubleshootingViewModel(IControllerErrorService controllerErrorService)
            : base(controllerErrorService)
        {
        }
        public override void OnStepComplete(BaseStepViewModel completedStep)
        {
        }
    }
}
