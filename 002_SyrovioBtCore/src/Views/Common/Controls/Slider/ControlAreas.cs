/*
 * Slider regions numbered 0 to 3, with OutOfControl last at 3.
 */
namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
    public enum ControlAreas
    {
        LevelBall,
        MiddleButton,
        Slider,
        OutOfControl
    }
}
