/*
 * Slider hit areas: slider 0, button 1, and 2 for neither.
 */
namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
    public enum Area
    {
        SliderArea, ButtonArea, NoKnownArea
    }
}
