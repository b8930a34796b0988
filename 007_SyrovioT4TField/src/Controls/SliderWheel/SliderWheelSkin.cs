/*
 * Groups six settable Splat IBitmap references into one skin object, which only holds them and
 * does no loading, checking or drawing of its own.
 */
using Splat;

namespace Syrovio.T4TField.Controls.SliderWheel
{
    public class SliderWheelSkin
    {
        public IBitmap WheelBkImage { get; set; }

        public IBitmap MiddleButtonUncheckedImage { get; set; }

        public IBitmap MiddleButtonCheckedImage { get; set; }

        public IBitmap MiddleButtonPressedImage { get; set; }

        public IBitmap StatusBallImage { get; set; }

        public IBitmap SliderBkImage { get; set; }  
    }
}
