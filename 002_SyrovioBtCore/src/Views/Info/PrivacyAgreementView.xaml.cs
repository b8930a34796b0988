/*
 * Page code-behind that rebinds its web view to its binding context's data context.
 */
using MvvmCross.Base;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyAgreementView : BaseView
    {
        public PrivacyAgreementView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The binding context must be a non-null IMvxDataConsumer; otherwise the cast or the
            // DataContext access throws.
            PrivacyAgreementWebView.BindingContext = ((IMvxDataConsumer)base.BindingContext).DataContext;
        }
    }
}
