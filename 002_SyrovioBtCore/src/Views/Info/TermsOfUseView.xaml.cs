/*
 * Page code-behind that rebinds its web view to the inner data context whenever the page's binding
 * context changes.
 */
using MvvmCross.Base;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsOfUseView : BaseView
    {
        public TermsOfUseView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Unwraps the IMvxDataConsumer; a null or non-implementing context makes this line
            // throw.
            TermsOfUseWebView.BindingContext = ((IMvxDataConsumer)base.BindingContext).DataContext;
        }
    }
}
