/*
 * Code-behind for the location and fade-time panel; it only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views.FeaturesView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AstroDimInformationView : ContentView
	{
		public AstroDimInformationView ()
		{
			InitializeComponent ();
		}
	}
}
