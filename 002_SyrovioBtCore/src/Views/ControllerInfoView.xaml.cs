/*
 * Code-behind for a Xamarin.Forms page built on BaseView; its layout comes entirely from XAML.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    public partial class ControllerInfoView : BaseView
    {
        public ControllerInfoView()
        {
            // Builds the XAML-declared elements; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
