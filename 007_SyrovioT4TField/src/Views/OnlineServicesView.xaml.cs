/*
 * Code-behind for the online-services page; it only loads the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class OnlineServicesView : BaseView
    {
        public OnlineServicesView()
        {
            this.InitializeComponent();
        }
    }
}
