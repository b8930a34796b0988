/*
 * Byte offsets in scene data: a two-byte color temperature, then the light level and the fade
 * time.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes
{
	public enum ControllerSceneDataIndexes
	{
		ColorTemperature = 0,
		LightLevel = 2,
		FadeTime = 3
	}
}
