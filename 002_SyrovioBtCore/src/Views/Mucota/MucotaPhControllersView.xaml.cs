/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Mucota;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Mucota
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MucotaPhControllersView : ContentView
	{
		public MucotaPhControllersView()
		{
			// Builds the controls declared in XAML; without this call the view stays empty.
			this.InitializeComponent();
		}
	}
}
