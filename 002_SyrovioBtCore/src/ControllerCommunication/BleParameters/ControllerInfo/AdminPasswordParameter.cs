/*
 * Binds the shared password handling of GenericPasswordParameter to the controller-info
 * AdminPassword property and adds no behaviour of its own.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo
{
    public class AdminPasswordParameter : GenericPasswordParameter
    {
        public AdminPasswordParameter(IPcsParameterHandler parameterHandler) : base(parameterHandler, ControllerInfoPropertyIds.AdminPassword)
        {
        }
    }
}
