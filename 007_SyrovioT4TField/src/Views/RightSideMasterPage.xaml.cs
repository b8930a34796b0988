/*
 * Sets up a full-screen SlideOverKit menu, 250 units wide, that slides in from the right over a
 * dimmed backdrop.
 */
using SlideOverKit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syrovio.T4TField.Views;

namespace Syrovio.T4TField.Views
{
    public partial class RightSideMasterPage : SlideMenuView
    {
        public RightSideMasterPage()
        {
			IsFullScreen = true;
            WidthRequest = 250;
			MenuOrientations = MenuOrientation.RightToLeft;
            BackgroundViewColor = Styles.SyrovioColor;
            // Components here are on a 0–255 scale, so alpha 102 gives black at 40% opacity,
            // replacing the colour set above.
            BackgroundViewColor = Color.FromRgba(0, 0, 0, 102);

                    
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            
        }
    }
}
