/*
 * Page code-behind that loads its markup and hands its binding context on to the named web view.
 */
using Syrovio.T4TField.ViewModels;
using Xamarin.Forms;

namespace Syrovio.T4TField.Views
{
    public partial class PrivacyAgreementView : BaseView
    {
        public PrivacyAgreementView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs after the base call on every change, so the web view always follows the page's
            // current binding context.
            PrivacyAgreementWebView.BindingContext = BindingContext;
        }
    }
}
