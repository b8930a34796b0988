/*
 * Three adjustable control kinds for light, color and temperature level, matching SliderType's
 * members.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum ControlType
    {
        LightLevel,
        ColorLevel,
        TemperatureLevel
    }
}
