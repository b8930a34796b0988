/*
 * Code-behind for a content view that only loads its layout defined in XAML.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class ConfigurationBaseView : ContentView
    {
        public ConfigurationBaseView()
        {
            InitializeComponent();
        }
    }
}
