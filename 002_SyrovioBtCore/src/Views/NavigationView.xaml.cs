/*
 * Xamarin.Forms navigation page whose setup comes from its paired XAML markup.
 */
namespace Syrovio.Bt.Core.Views
{
    public partial class NavigationView : Xamarin.Forms.NavigationPage
    {
        public NavigationView()
        {
            // Applies the XAML markup, so it must run before any named elements are used.
            InitializeComponent();
        }
    }
}
