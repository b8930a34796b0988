/*
 * Code-behind for a Xamarin.Forms view whose constructor only loads its XAML-declared layout.
 */
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class PeripheralsView : BaseView
	{
        public PeripheralsView()
		{
			// Builds the elements declared in the paired XAML; named elements stay null until this
			// runs.
			InitializeComponent();
		}
    }
}
