/*
 * Code-behind for a troubleshooting page derived from BaseView; its constructor only loads the
 * compiled XAML, so the page's content comes from the markup.
 */
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Views.Common;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Troubleshooting.NoDaliDetected
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoDaliTroubleshootingView : BaseView
    {
        public NoDaliTroubleshootingView()
        {
            // Creates the page's elements from the XAML; skipping this call leaves the page empty.
            InitializeComponent();
        }
    }
}
