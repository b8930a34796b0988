/*
 * A base view whose constructor only loads its generated markup through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Info
{
    public partial class AgreementView : global::Syrovio.Bt.Core.Views.Common.BaseView
    {
        public AgreementView() => InitializeComponent();
    }
}
