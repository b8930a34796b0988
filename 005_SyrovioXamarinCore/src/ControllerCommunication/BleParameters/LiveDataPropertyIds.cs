/*
 * Byte property ids 0 to 14 of live controller data, covering sensor values, errors, timers,
 * regulation state, RTC time and presence flags.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum LiveDataPropertyIds : byte
	{
		ActualLightSensorValue,                 // 0
		ControllerErrors,                       // 1
		PhysMinLevel,                           // 2
		LightRegulationStatus,                  // 3
		OperationTimer,                         // 4
		OperationTimerPower,                    // 5
		SensorReferenceValue,                   // 6
		SensorBackgroundLight,                  // 7
		CalculatedRegulationValue,              // 8
		PirTestMode,                            // 9
		RtcTime,                                // 10
		NumberOfLightSensors,                   // 11
		TwPresent,                              // 12
		LightSensorPresent,                      // 13
		/// <summary>
		/// BulkAccess is the only id with no matching property in ILiveDataParameterSet.
		/// </summary>
		BulkAccess                              // 14
	}
}
