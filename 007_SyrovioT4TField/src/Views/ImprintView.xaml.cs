/*
 * Loads the imprint page's XAML and, each time the page's binding context changes, gives
 * ImprintWebView that same context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class ImprintView : BaseView
    {
        public ImprintView()
        {
            this.InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.ImprintWebView.BindingContext = this.BindingContext;
        }
    }
}
