/*
 * Code-behind for a compiled XAML view derived from BaseView, whose constructor only loads its
 * markup.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.HomeTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlTabView : BaseView
    {
        public ControlTabView()
        {
            // Builds the controls declared in the paired XAML; named element fields stay null
            // until this runs.
            InitializeComponent();
        }
    }
}
