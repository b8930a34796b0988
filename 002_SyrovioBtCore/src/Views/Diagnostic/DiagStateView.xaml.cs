/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Diagnostic
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DiagStateView : ContentView
	{
		public DiagStateView()
		{
			// Builds the XAML-declared children; without this call the view stays empty.
			InitializeComponent();
		}
	}
}
