/*
 * Code-behind whose constructor only loads the paired XAML layout.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views.Commissioning
{
	public partial class CommissioningFilterView : Common.BaseView
	{
		public CommissioningFilterView()
		{
			// Builds the XAML-declared elements, which stay null before this call.
			InitializeComponent();
		}
	}
}
