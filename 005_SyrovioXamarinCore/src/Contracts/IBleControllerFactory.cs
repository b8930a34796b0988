/*
 * Builds a controller from a discovered BLE device plus its known info, or builds a fake
 * controller of a given type.
 */
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IBleControllerFactory
    {
        IBleController CreateController(IDevice device, ControllerInfo knownControllerInfo);
        IBleController CreateFakeController(ControllerType controllerType);
    }
}
