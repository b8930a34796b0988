using Syrovio.Bt.Core.ViewModels;
using Syrovio.Bt.Core.ViewModels.Mucota;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Mucota
{
    public partial class MucotaPhActionsView : ContentView
    {
    }
}
