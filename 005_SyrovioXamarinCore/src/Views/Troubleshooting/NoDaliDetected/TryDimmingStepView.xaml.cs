/*
 * A BaseStepView subclass whose XAML layout is compiled at build time and loaded on construction.
 */
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.Troubleshooting.NoDaliDetected
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TryDimmingStepView : Controls.BaseStepView
    {
        public TryDimmingStepView()
        {
            // Builds the XAML-declared controls; without this call the view would stay empty.
            InitializeComponent();
        }
    }
}
