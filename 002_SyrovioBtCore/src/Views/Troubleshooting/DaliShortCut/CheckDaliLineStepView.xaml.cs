/*
 * Code-behind for a troubleshooting step view whose layout comes from compiled XAML; it adds
 * nothing to BaseStepView.
 */
using Syrovio.Bt.Core.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Troubleshooting.DaliShortCut
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckDaliLineStepView 
            : Common.Controls.BaseStepView
    {
        public CheckDaliLineStepView()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
