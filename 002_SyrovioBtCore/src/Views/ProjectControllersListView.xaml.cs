/*
 * Code-behind for a Xamarin.Forms page built on BaseView, whose layout lives in the paired XAML
 * markup that this code only loads.
 */
using Xamarin.Forms;
using Syrovio.Bt.Core.Converters;
using MvvmCross.Forms.Views;
using Syrovio.Bt.Core.ViewModels;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;

namespace Syrovio.Bt.Core.Views
{
    public partial class ProjectControllersListView : BaseView
    {
        public ProjectControllersListView()
        {
            // Builds the controls declared in the XAML; without this call the page would show
            // nothing.
            InitializeComponent();
        }
    }
}
