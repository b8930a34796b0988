/*
 * Presence of a light sensor with inverted coding: Yes is 0 and Not is 1.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
	public enum LightSensorPresent
	{ 
		Not = 1,
		Yes = 0
	}
}
