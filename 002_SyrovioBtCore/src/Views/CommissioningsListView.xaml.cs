/*
 * Xamarin.Forms view code-behind, derived from BaseView, whose constructor only loads its XAML
 * layout.
 */
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views
{
    public partial class CommissioningsListView : BaseView
    {
        public CommissioningsListView()
        {
            // Builds the controls declared in the paired XAML, so it must run before they are
            // used.
            InitializeComponent();
        }
    }
}
