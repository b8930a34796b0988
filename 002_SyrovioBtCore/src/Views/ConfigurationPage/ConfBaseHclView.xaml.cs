/*
 * Code-behind that builds the compiled XAML layout and passes a switch's new on/off state to the
 * configuration view model set as the binding context.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfBaseHclView : ContentView
    {
        public ConfBaseHclView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// If the binding context is null or another type, the toggle is ignored.
        /// </summary>
        private void HclCurve1StatusSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            (BindingContext as ConfigurationBaseViewModel)?.OnHclCurve1StatusSwitchToggled(e.Value);
        }
    }
}
