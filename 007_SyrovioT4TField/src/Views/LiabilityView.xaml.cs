/*
 * Code-behind for the liability page; it only loads the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class LiabilityView : BaseView
    {
        public LiabilityView()
        {
            this.InitializeComponent();
        }
    }
}
