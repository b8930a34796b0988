/*
 * Code-behind for a compiled-XAML tabbed page derived from BaseTabbedView; construction only loads
 * its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Helpers;

namespace Syrovio.Bt.Core.Debug_Folder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleStatsView : BaseTabbedView
    {
        public BleStatsView()
        {
            // Builds the elements declared in the paired XAML, so named controls exist only after
            // this call.
            InitializeComponent();
        }
    }
}
