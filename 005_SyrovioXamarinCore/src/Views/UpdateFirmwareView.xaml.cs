/*
 * Code-behind for a BaseView page that only loads its XAML markup.
 */
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class UpdateFirmwareView : BaseView
	{
		public UpdateFirmwareView()
		{
			// Builds the elements declared in the paired XAML before use.
			this.InitializeComponent();
		}
	}
}
