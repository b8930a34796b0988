/*
 * Code-behind for a Xamarin.Forms view built on BaseView; its constructor only loads the markup.
 */
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Controls;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class ManageConfigurationsView:BaseView
	{
		public ManageConfigurationsView()
		{
			// Builds the controls declared in the paired XAML; without it the view stays empty.
			InitializeComponent
			();
		}
	}
}
