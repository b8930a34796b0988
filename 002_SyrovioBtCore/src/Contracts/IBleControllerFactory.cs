/*
 * Builds IBleController instances, either asynchronously from a Plugin.BLE device plus known
 * ControllerInfo, or as a fake controller of a given type.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Plugin.BLE.Abstractions.Contracts;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IBleControllerFactory
    {
        Task<IBleController> CreateController(IDevice device, ControllerInfo knownControllerInfo);

        IBleController CreateFakeController(ControllerTypes controllerType);
    }
}
