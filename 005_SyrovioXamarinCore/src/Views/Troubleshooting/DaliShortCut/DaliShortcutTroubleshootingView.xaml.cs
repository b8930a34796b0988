/*
 * Code-behind for the shortcut troubleshooting page, which only loads its XAML layout.
 */
namespace Syrovio.Xamarin.Core.Views.Troubleshooting.DaliShortCut {
    
    
    public partial class DaliShortcutTroubleshootingView : global::Syrovio.Xamarin.Core.Views.Common.BaseView {
        public DaliShortcutTroubleshootingView() {
            // Named XAML elements are unset until this call runs.
            InitializeComponent();
        }
    }
}
