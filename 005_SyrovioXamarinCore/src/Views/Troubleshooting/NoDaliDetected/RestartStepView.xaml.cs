/*
 * Partial view deriving from BaseStepView, with its XAML compiled ahead of time.
 */
using Syrovio.Xamarin.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.Troubleshooting.NoDaliDetected
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestartStepView : BaseStepView
    {
		public RestartStepView ()
		{
			// Builds the controls declared in the paired XAML, so the view is not left empty.
			InitializeComponent ();
		}
	}
}
