/*
 * Code-behind for a list view that keeps the base view's connection status indicator but drives
 * its working-progress display from the binding context's IsScanning value.
 */
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.DiscoveryControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvailableControllersListView : BaseView
    {
        public AvailableControllersListView()
        {
            InitializeComponent();
        }
		
		protected override ConnectionStatusIndicator CreateConnectionStatusIndicator()
		{
            var indicator = base.CreateConnectionStatusIndicator();
            // The path is resolved against the indicator's binding context, so IsScanning must
            // exist there for progress to show.
            indicator.SetBinding(ConnectionStatusIndicator.WorkingProgressProperty, 
                new Binding("IsScanning"));
            return indicator;
        }
		
    }
}
