/*
 * Three areas of the slider control, with the last one for an unrecognised area.
 */
namespace Syrovio.Xamarin.Core.Controls.Slider
{
    public enum Area
    {
        SliderArea,
        ButtonArea,
        NoKnownArea
    }
}
