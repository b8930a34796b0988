/*
 * Four slider zones, with OutOfControl covering anything outside the control.
 */
namespace Syrovio.Xamarin.Core.Controls.Slider
{
    public enum ControlAreas
    {
        LevelBall,
        MiddleButton,
        Slider,
        OutOfControl
    }
}
