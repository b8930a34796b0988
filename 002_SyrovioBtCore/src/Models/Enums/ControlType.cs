/*
 * Adjustable level kinds, with the same names and values as SliderType.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum ControlType
    {
        LightLevel = 0,
        ColorLevel,
        TemperatureLevel
    }
}
