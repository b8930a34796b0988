/*
 * Peripheral kinds 0 to 3: lamp, button, presence sensor or light sensor.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
	public enum PeripheralType
	{
		Lamp,
		Button,
		PresenceSensor,
		LightSensor
	}
}
