/*
 * Code-behind for a BaseView whose layout lives in compiled XAML markup.
 */
using Xamarin.Forms.Xaml;

using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InpDevConfPbcDetailedView : BaseView
    {
        public InpDevConfPbcDetailedView()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
