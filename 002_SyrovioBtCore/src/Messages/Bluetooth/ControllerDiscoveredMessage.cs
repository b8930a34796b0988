/*
 * Reports a BLE device found during a scan, together with the controller type it was classified
 * as.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.Messages.Bluetooth
{
    public class ControllerDiscoveredMessage
    {
        public IDevice Device { get; }
        public ControllerTypes ControllerType { get; }

        public ControllerDiscoveredMessage(IDevice device, ControllerTypes controllerType)
        {
            Device = device;
            ControllerType = controllerType;
        }
    }
}
