namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
	/// <summary>
	/// Bundles all parameters for information about the controller production
	/// </summary>
	public interface IProductionParameterSet : BleParameters.IParameterSet
	{
		string Code { get; }
		string DefaultConfig { get; }
		string SerialNumber { get; }
	}
}
