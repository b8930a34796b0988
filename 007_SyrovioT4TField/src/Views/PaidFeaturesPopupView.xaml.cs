/*
 * Code-behind for a popup page whose constructor only loads the markup-defined layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class PaidFeaturesPopupView : PopupView
    {
        public PaidFeaturesPopupView()
        {
            InitializeComponent();
        }
    }
}
