/*
 * Three slider kinds with the same members as ControlType.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum SliderType
    {
        LightLevel,
        ColorLevel,
        TemperatureLevel
    }
}
