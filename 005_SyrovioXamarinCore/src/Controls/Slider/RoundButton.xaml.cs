/*
 * Code-behind of a XAML content view; InitializeComponent builds its layout.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls.Slider
{
	public partial class RoundButton : ContentView
	{
		public RoundButton()
		{
			InitializeComponent();
		}
	}
}
