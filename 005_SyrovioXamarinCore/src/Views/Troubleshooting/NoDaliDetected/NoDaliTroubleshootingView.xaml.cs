/*
 * A BaseView page whose layout and content come entirely from its paired XAML markup.
 */
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views.Troubleshooting.NoDaliDetected
{
    public partial class NoDaliTroubleshootingView : BaseView
    {
        public NoDaliTroubleshootingView()
        {
            // Without this call the XAML layout never loads.
            InitializeComponent();
        }
    }
}
