/*
 * Code-behind for a XAML-defined view based on Common.BaseView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class DebugView : Common.BaseView
    {
        public DebugView()
        {
            // Loads the paired XAML markup into this view.
            InitializeComponent();
        }
    }
}
