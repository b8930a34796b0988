/*
 * Loads the licences page's XAML and, each time the page's binding context changes, gives
 * LicencesWebView that same context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class LicencesView : BaseView
    {
        public LicencesView()
        {
            this.InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.LicencesWebView.BindingContext = this.BindingContext;
        }
    }
}
