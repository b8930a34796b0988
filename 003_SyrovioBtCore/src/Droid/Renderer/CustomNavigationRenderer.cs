/*
 * Subclass of the Forms navigation renderer that keeps the base behaviour as it is.
 */
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class CustomNavigationRenderer : NavigationRenderer
    {
        private void UpdateToolbarColor()
        {
        }
    }
}
