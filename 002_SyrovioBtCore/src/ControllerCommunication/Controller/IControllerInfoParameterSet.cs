/*
 * Read-write contract for controller identity, version strings, passwords and scene data,
 * extending IParameterSet; every member declared here has both a getter and a setter.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Information about the DALI controller
    /// </summary>
    public interface IControllerInfoParameterSet : IParameterSet
    {
        string Name { get; set; }
        string Description { get; set; }
        string Gtin { get; set; }
        /// <summary>
        /// SerialNumber is settable here, but IProductionParameterSet declares its own SerialNumber
        /// as get-only.
        /// </summary>
        string SerialNumber { get; set; }
        string FwVersion { get; set; }
        string HwVersion { get; set; }
        string BtFwVersion { get; set; }
        string AdminPassword { get; set; }
        string UserPassword { get; set; }
        /// <summary>
        /// A flag stored beside the passwords; nothing in this interface links its value to
        /// UserPassword.
        /// </summary>
        bool UserPasswordLocked { get; set; }
        ControllerScenes ControllerScenes { get; set; }
        ControllerScenesGroupcast ControllerScenesGroupcast { get; set; }
    }
}
