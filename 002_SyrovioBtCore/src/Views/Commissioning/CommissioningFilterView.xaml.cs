/*
 * Code-behind for a BaseView-derived Xamarin.Forms page whose XAML is compiled at build time; the
 * constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core.Views.Common;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Syrovio.Bt.Core.Converters;

namespace Syrovio.Bt.Core.Views.Commissioning
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningFilterView : BaseView
    {
        public CommissioningFilterView()
        {
            // Controls declared in the paired XAML are built here, so named elements stay null
            // until this call.
            InitializeComponent();
        }
    }
}
