using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    public partial class InpDevConf_LsPdView : Common.Controls.ExpandableViewCell
    {
    }
}
