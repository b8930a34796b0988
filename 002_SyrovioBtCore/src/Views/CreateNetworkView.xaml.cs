/*
 * Xamarin.Forms view whose layout comes from its XAML markup.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views
{
    public partial class CreateNetworkView : Common.BaseView
	{
		public CreateNetworkView ()
		{
			// Builds the XAML-declared elements before anything uses them.
			InitializeComponent ();
		}
	}
}
