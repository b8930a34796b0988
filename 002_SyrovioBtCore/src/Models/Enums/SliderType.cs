/*
 * Slider kinds, with the same names and values 0, 1 and 2 as ControlType.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum SliderType
    {
        LightLevel = 0,
        ColorLevel,
        TemperatureLevel
    }
}
