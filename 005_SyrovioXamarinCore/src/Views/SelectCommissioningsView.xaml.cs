/*
 * Code-behind for a BaseView subclass whose constructor only loads the controls declared in its
 * XAML.
 */
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class SelectCommissioningsView : BaseView
	{
		public SelectCommissioningsView()
		{
			InitializeComponent();
		}
	}
}
