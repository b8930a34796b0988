/*
 * Step view code-behind whose only work is loading its markup-defined content.
 */
using Syrovio.Bt.Core.Views.Common.Controls;

namespace Syrovio.Bt.Core.Views.Troubleshooting.NoDaliDetected
{
	public partial class ResultStepView : BaseStepView
	{
		public ResultStepView()
		{
			// Without this call the XAML layout is never built.
			InitializeComponent();
		}
	}
}
