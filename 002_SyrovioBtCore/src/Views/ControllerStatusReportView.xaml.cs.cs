/*
 * Code-behind for a XAML view derived from BaseView, whose constructor only loads the view's
 * markup.
 */
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    public partial class ControllerStatusReportView : BaseView
    {
        public ControllerStatusReportView()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // call returns.
            InitializeComponent();
        }
    }
}
