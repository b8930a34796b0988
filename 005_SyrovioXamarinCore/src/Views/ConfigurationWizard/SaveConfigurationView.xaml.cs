/*
 * Code-behind view on Common.BaseView; its constructor only loads the XAML layout.
 */
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.ConfigurationWizard
{
    public partial class SaveConfigurationView : Common.BaseView
    {

        public SaveConfigurationView() 
        {
            // Named XAML elements stay unset until this runs.
            this.InitializeComponent();
        }
    }
}
