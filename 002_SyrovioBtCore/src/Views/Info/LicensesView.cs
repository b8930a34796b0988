/*
 * A base view that passes its binding context's inner data context on to the web view.
 */
using MvvmCross.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Info
{
    public partial class LicensesView : global::Syrovio.Bt.Core.Views.Common.BaseView
    {
        public LicensesView() => InitializeComponent();

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // The binding context must be non-null and implement IMvxDataConsumer, or this line
            // throws.
            LicensesWebView.BindingContext = ((IMvxDataConsumer)BindingContext).DataContext;
        }
    }
}
