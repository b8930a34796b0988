/*
 * Read-only view of a controller's live values. Each property mirrors one LiveDataPropertyIds id
 * from 0 to 13. ControllerErrors is kept as a raw byte, the same width as the ControllerError flag
 * enum.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
	/// <summary>
	/// Bundles all parameter for runtime information about the controller
	/// </summary>
	public interface ILiveDataParameterSet : BleParameters.IParameterSet
	{
		int ActualLightSensorValue { get; }
		byte ControllerErrors { get; }
		byte PhysMinLevel { get; }
		LightRegulationState LightRegulationStatus { get; }
		int OperationTimer { get; }
		int OperationTimerPower { get; }
		int SensorReferenceValue { get; }
		int SensorBackgroundLight { get; }
		int CalculatedRegulationValue { get; }
		PirTestModeState PirTestMode { get; }
		DateTime RtcTime { get; }
		int NumberOfLightSensors { get; }
		TwPresent TwPresent { get; }
		LightSensorPresent LightSensorPresent { get; }
	}
}
