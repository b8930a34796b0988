/*
 * Code-behind for a Xamarin.Forms XAML page based on BaseView, adding no behaviour beyond
 * construction.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Views.Common;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class ProjectControllersListView : BaseView
    {
        public ProjectControllersListView()
		{
			// Loads the page's XAML markup; any constructor code that uses named elements must
			// come after this call.
			InitializeComponent();
		}
    }
}
