/*
 * Code-behind for a page whose only setup is loading its XAML-declared layout.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class TroubleshootingView : Common.BaseView
    {
        public TroubleshootingView()
        {
            InitializeComponent();
        }
    }
}
