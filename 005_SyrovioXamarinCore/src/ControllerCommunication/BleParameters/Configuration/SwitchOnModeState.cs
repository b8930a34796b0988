namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	/// <summary>
	/// Defines the mode controller will try to switch on by itself.
	/// </summary>
	public enum SwitchOnModeState
	{
		LastState,
		Level
	}
}
