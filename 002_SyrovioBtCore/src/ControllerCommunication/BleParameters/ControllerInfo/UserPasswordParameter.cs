/*
 * Binds the shared password handling of GenericPasswordParameter to the controller-info
 * UserPassword property and adds no behaviour of its own.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo
{
    public class UserPasswordParameter : GenericPasswordParameter
    {
        public UserPasswordParameter(IPcsParameterHandler parameterHandler) : base(parameterHandler, ControllerInfoPropertyIds.UserPassword)
        {
        }
    }
}
