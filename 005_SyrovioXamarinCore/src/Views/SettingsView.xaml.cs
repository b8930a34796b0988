/*
 * Code-behind for the settings view; its constructor only loads the XAML-defined layout.
 */
using Syrovio.Xamarin.Core.Views.Common;
namespace Syrovio.Xamarin.Core.Views
{
    public partial class SettingsView : BaseView
    {

        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
