/*
 * Navigation page whose content is declared in its paired XAML.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class NavigationView : NavigationPage
    {
		public NavigationView()
        {
            // Loads the XAML-declared content before the page is used.
            InitializeComponent();
		}
	}
}
