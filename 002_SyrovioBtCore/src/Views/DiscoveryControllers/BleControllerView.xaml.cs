/*
 * Code-behind for a compiled XAML view cell that derives from ExpandableViewCell.
 */
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.DiscoveryControllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleControllerView : ExpandableViewCell
    {
        public BleControllerView()
        {
            // Builds the elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
