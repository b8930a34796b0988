/*
 * A XAML-defined cell that derives from ExpandableViewCell and carries a Permission attribute
 * listing only AppType.Config.
 */
using Syrovio.Bt.Core.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Permission(new global::Syrovio.Bt.Core.Contracts.AppType[] { global::Syrovio.Bt.Core.Contracts.AppType.Config })]
    public partial class InpDevConf_DefaultView : Common.Controls.ExpandableViewCell
    {
        public InpDevConf_DefaultView() : base()
        {
            // Builds the cell's content from its compiled XAML; without this call, none of the
            // markup-declared elements exist.
            InitializeComponent();
        }
    }
}
