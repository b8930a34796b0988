/*
 * Code-behind for a round button view that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	public partial class RoundButton : ContentView
	{
		public RoundButton()
		{
			InitializeComponent();
		}
	}
}
