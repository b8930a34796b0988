/*
 * Code-behind that only builds the page's compiled XAML layout; its bindings supply all behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.T4TField;

namespace Syrovio.T4TField.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchingBTDeviceView : BaseView
	{
		public SearchingBTDeviceView()
		{
			// Builds the XAML elements; the named list field stays null until this runs.
			InitializeComponent();
		}
	}
}
