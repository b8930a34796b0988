/*
 * Code-behind for a BaseView-derived view whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views.Swarm
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwarmTriggerZoneView : BaseView
	{
		public SwarmTriggerZoneView()
		{
			// Builds the controls declared in the XAML; without this call the view stays empty.
			InitializeComponent();
		}
	}
}
