using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfBaseAdvSettView : ContentView
    {
    }
}
