/*
 * Code-behind for a step view whose layout comes entirely from its XAML markup.
 */
using Syrovio.Xamarin.Core.Controls;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Views.Troubleshooting.NoDaliDetected
{
	public partial class ResultStepView : BaseStepView
	{
		public ResultStepView ()
		{
			// Loads the controls declared in the paired XAML; without this call the view has no
			// content.
			InitializeComponent ();
		}
	}
}
