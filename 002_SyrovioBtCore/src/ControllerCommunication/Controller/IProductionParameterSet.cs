/*
 * Read-only production data: a code, a default configuration and a serial number, on top of
 * IParameterSet.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public interface IProductionParameterSet : IParameterSet
    {
        string Code { get; }
        string DefaultConfig { get; }
        string SerialNumber { get; }
    }
}
