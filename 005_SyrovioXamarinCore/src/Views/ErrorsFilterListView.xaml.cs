/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in XAML.
 */
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class ErrorsFilterListView : BaseView
    {
		/// <summary>
		/// InitializeComponent loads the XAML-declared controls into this view.
		/// </summary>
		public ErrorsFilterListView() => InitializeComponent();
    }
}
