/*
 * Code-behind for a XAML page that loads its compiled layout and reuses the base view's connection
 * status indicator, making the indicator's working-progress state follow the bound IsScanning
 * value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls;

namespace Syrovio.Bt.Core.Views.Mucota
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MucotaView : BaseView
    {
        public MucotaView()
        {
            InitializeComponent();
        }

        protected override ConnectionStatusIndicator CreateConnectionStatusIndicator()
        {
            var indicator = base.CreateConnectionStatusIndicator();

            // The path is resolved against the indicator's binding context, so IsScanning must
            // exist there; if it doesn't, the progress property keeps its default value.
            indicator.SetBinding(ConnectionStatusIndicator.WorkingProgressProperty, "IsScanning");
            return indicator;
        }
    }
}
