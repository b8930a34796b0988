/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in its paired XAML.
 */
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views.ConfigurationWizard
{
    public partial class SelectControllerTypeView : BaseView
    {
        public SelectControllerTypeView()
        {
            // Builds the XAML layout; named elements stay unset until this call.
            InitializeComponent();
        }
    }
}
