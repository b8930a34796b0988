/*
 * Defines a step view whose on-screen content comes entirely from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Controls;


namespace Syrovio.Xamarin.Core.Views.Troubleshooting.NoDaliDetected
{
	public partial class CheckWiringStepView : BaseStepView
	{
		public CheckWiringStepView()
		{
			// Builds the XAML-declared controls; without this call the view stays empty.
			InitializeComponent();
		}
	}
}
