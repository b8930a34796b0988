/*
 * Code-behind for a Xamarin.Forms view; construction only loads its XAML-defined layout.
 */
using Xamarin.Forms;
namespace Syrovio.Xamarin.Core.Views
{
    public partial class CommissioningsListView
    {    
        public CommissioningsListView()
        {
            // Loads the XAML layout; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
