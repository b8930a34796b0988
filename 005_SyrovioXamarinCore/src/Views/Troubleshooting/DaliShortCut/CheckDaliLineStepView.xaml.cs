/*
 * Code-behind for a troubleshooting step view; its constructor only loads the XAML-defined layout.
 */
namespace Syrovio.Xamarin.Core.Views.Troubleshooting.DaliShortCut {
    
    
    public partial class CheckDaliLineStepView : global::Syrovio.Xamarin.Core.Controls.BaseStepView {
        public CheckDaliLineStepView() {
            InitializeComponent();
        }
    }
}
