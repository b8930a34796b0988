/*
 * Code-behind for a tabbed page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Debug_Folder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleStatsView : Views.Common.BaseTabbedView
    {
        public BleStatsView()
        {
            // Builds the page from its XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
