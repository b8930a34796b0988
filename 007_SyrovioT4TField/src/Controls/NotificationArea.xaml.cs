/*
 * Hosts the XAML status strip; tiles, visibility and tap commands all bind to BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationArea : StackLayout
	{
		public NotificationArea ()
		{
            InitializeComponent ();
		}        
    }
}
