/*
 * Contract bundling a controller's identity data as settable strings, covering names, GTIN, serial
 * number, firmware and hardware versions and both passwords, plus a password lock flag and the
 * controller's scenes.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
	/// <summary>
	/// Bundles all parameters for information about the controller
	/// </summary>
	public interface IControllerInfoParameterSet : BleParameters.IParameterSet
	{
		string Name { get; set; }
		string Description { get; set; }
		string Gtin { get; set; }
		string SerialNumber { get; set; }
		string FwVersion { get; set; }
		string HwVersion { get; set; }
		string AdminPassword { get; set; }
		string UserPassword { get; set; }
		bool UserPasswordLocked { get; set; }
		ControllerScenes ControllerScenes { get; set; }
	}
}
