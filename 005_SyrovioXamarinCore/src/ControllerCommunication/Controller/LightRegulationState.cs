namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
	/// <summary>
	/// Shows the currenct state of the regulation.
	/// </summary>
	public enum LightRegulationState
	{
		/// <summary>
		/// The state is unknown.
		/// </summary>
		UnknownState = -1,
		/// <summary>
		/// The system is disabled.
		/// </summary>
		DisabledByUser,
		/// <summary>
		/// Light is on and regulation is running.
		/// </summary>
		LightOnAndRunning,
		/// <summary>
		/// Light is on and regulation is suspended
		/// </summary>
		LightOnAndSuspended,
		/// <summary>
		/// Light is off but regulation is running. Can happen
		/// after "Light On" until detection of the light.
		/// </summary>
		LightOffAndRunning,
		/// <summary>
		/// Light is off and regulation is suspended
		/// </summary>
		LightOffAndSuspended,
		/// <summary>
		/// Calibration is running currently.
		/// </summary>
		CalibrationRunning,
		/// <summary>
		/// Errorstate.
		/// </summary>
		Error,
		PirTestMode
	}
}
