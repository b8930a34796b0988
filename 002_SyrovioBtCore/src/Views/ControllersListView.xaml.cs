/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in XAML; constructing it only
 * loads that markup.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views
{
    public partial class ControllersListView : BaseView
    {
        public ControllersListView()
        {
            // Creates the elements declared in XAML; they are null until this runs.
            InitializeComponent();
        }
    }
}
