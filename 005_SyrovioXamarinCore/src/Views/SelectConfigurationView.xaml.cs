/*
 * Code-behind for a XAML view whose constructor only loads its generated markup.
 */
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class SelectConfigurationView : BaseView
	{
		public SelectConfigurationView()
		{
			InitializeComponent();
		}
	}
}
