/*
 * Code-behind for a BaseView page whose layout is declared in XAML.
 */
using Syrovio.Xamarin.Core.Views.Common;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class ConfigurationView : BaseView
    {
        public ConfigurationView()
        {
            // Builds the XAML-declared elements; named element fields stay null until this runs.
            InitializeComponent();
        }
    }
}
