using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

// The core resolves its services from one container for the whole process, as the app does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Syrovio.Bt.Core.Tests.BleParameters
{
    /// <summary>
    /// The parameter handler of a demo controller, with the services the BLE stack resolves (command queue, logger)
    /// registered as the app registers them.
    /// </summary>
    internal static class DemoControllerConnection
    {
        public static (ControllerMock Device, PcsParameterHandler Handler) Open()
        {
            TestServices.Register();
            var device = new DaliEcoRtcBtControllerMock(ControllerMock.ControllerInfoStates.IsFactoryNew, "Demo");
            device.InitializePropertiesDictionary();
            return (device, new PcsParameterHandler(device));
        }
    }
}
