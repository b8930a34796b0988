namespace Syrovio.Xamarin.Core.Messages.Bluetooth
{
    using ControllerCommunication;

    using Plugin.BLE.Abstractions.Contracts;

    /// <summary>
    /// Pairs a discovered BLE device with its ControllerType; both are set once in the constructor
    /// and exposed through get-only properties.
    /// </summary>
    public class ControllerDiscoveredMessage
    {
        public ControllerDiscoveredMessage(IDevice device, ControllerType controllerType)
        {
            this.Device = device;
            this.ControllerType = controllerType;
        }

        public IDevice Device { get; }
        public ControllerType ControllerType { get; }
    }
}
