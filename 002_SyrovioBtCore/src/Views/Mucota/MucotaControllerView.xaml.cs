/*
 * Defines a Xamarin.Forms ViewCell whose contents are built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Mucota
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MucotaControllerView : ViewCell
	{
		public MucotaControllerView ()
		{
			// Named XAML elements stay null until this call builds them.
			InitializeComponent ();
		}
	}
}
