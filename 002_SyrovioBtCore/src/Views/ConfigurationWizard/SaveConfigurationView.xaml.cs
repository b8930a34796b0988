/*
 * Code-behind for a page built from compiled XAML, inheriting shared behaviour from a base view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveConfigurationView : Common.BaseView
    {
        public SaveConfigurationView()
        {
            // Builds the controls declared in the XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
