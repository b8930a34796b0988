/*
 * Code-behind for a page that only loads its markup-defined layout.
 */
using Xamarin.Forms;

namespace Syrovio.T4TField.Views
{
    public partial class PositioningGuideView : BaseView
    {
        public PositioningGuideView()
        {
            InitializeComponent();
        }
    }
}
