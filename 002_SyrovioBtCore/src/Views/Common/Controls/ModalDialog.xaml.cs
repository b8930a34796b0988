/*
 * Code-behind for a dialog panel whose layout and background come entirely from its XAML.
 */
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ModalDialog : AbsoluteLayout
	{
		public ModalDialog()
		{
			InitializeComponent();
		}
	}
}
