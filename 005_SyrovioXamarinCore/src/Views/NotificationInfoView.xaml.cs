/*
 * Xamarin.Forms view code-behind whose constructor only builds the XAML-declared layout.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
	public partial class NotificationInfoView : Common.BaseView
	{

	    public NotificationInfoView()
		{
			InitializeComponent();
		}
	}
}
