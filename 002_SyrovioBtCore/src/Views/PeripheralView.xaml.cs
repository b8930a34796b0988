/*
 * Code-behind for a view derived from BaseView whose XAML markup is compiled at build time.
 */
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PeripheralView : BaseView
	{
		public PeripheralView ()
		{
			// Builds the controls declared in the XAML; without this call the view shows nothing.
			InitializeComponent ();
		}
	}
}
