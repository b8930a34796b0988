/*
 * Code-behind for a troubleshooting step view derived from BaseStepView; it adds no logic beyond
 * loading its compiled XAML layout.
 */
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Troubleshooting.NoDaliDetected
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckWiringStepView : BaseStepView
    {
        public CheckWiringStepView()
        {
            // Builds the markup's element tree; without it the step renders nothing.
            InitializeComponent();
        }
    }
}
