/*
 * Code-behind for a XAML view built on BaseView.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class ReportsView : Syrovio.Xamarin.Core.Views.Common.BaseView
	{
		public ReportsView()
		{
			// Builds the controls declared in the paired XAML markup.
			InitializeComponent();
		}
	}
}
