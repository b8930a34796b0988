/*
 * Code-behind for a troubleshooting page whose content is defined in compiled XAML, with
 * everything else inherited from BaseView.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Troubleshooting.DaliShortCut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaliShortcutTroubleshootingView
            : Common.BaseView
    {
        public DaliShortcutTroubleshootingView(): base()
        {
            // Creates the page's XAML-declared content after the base constructor runs.
            InitializeComponent();
        }
    }
}
