/*
 * Code-behind for the online-service manager page; it only loads the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class OnlineServicesManagerView : BaseView
    {
        public OnlineServicesManagerView()
        {
            this.InitializeComponent();
        }
    }
}
