/*
 * Passes the controller error service to the troubleshooting base. It adds no steps and no title,
 * and its step-completion override takes no action.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Exceptions;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.DaliNoise
{
    [Permission(AppType.Control)]
    class DaliNoiseTroubleshootingViewModel : TroubleshootingBaseViewModel
    {
        public DaliNoiseTroubleshootingViewModel(IControllerErrorService controllerErrorService) : base(controllerErrorService)
        {

        }

        public override void OnStepComplete(BaseStepViewModel completedStep)
        {
        }
    }
}
