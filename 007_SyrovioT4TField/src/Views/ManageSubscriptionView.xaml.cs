/*
 * Code-behind for the subscription management page; it only loads the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class ManageSubscriptionView : BaseView
    {
        public ManageSubscriptionView()
        {
            this.InitializeComponent();
        }
    }
}
