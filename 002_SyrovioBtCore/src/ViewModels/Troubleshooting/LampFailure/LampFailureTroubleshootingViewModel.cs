/*
 * Lamp-failure troubleshooting view model that hands the controller error service to its base
 * class. It adds no steps in its constructor, and its empty OnStepComplete means completed steps
 * trigger nothing here.
 */
using Syrovio.Bt.Core.Commands;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ViewModels.Troubleshooting.LampFailure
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
