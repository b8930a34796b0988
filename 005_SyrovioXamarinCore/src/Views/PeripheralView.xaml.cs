/*
 * Code-behind for a XAML view built on BaseView; it adds no behaviour of its own.
 */
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.Converters;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class PeripheralView : BaseView
	{
		public PeripheralView()
		{
			// Builds the controls declared in the paired XAML, so it must run first in the
			// constructor.
			InitializeComponent();
		}
	}
}
