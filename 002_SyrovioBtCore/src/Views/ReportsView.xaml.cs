/*
 * XAML code-behind for a view that builds on BaseView.
 */
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    public partial class ReportsView : BaseView
    {
        public ReportsView()
        {
            // Loads the paired XAML markup so its controls exist.
            InitializeComponent();
        }
    }
}
