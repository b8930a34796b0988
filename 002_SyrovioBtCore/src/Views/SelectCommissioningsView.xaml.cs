/*
 * Xamarin.Forms page code-behind whose constructor only builds its XAML-defined layout.
 */
namespace Syrovio.Bt.Core.Views
{
    using Xamarin.Forms;
    using Common;

    public partial class SelectCommissioningsView : BaseView
    {
        public SelectCommissioningsView() : base()
        {
            // Creates the controls declared in the paired XAML markup.
            this.InitializeComponent();
        }
    }
}
