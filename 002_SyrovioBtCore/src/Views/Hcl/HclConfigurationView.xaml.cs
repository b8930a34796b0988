/*
 * Compiled XAML view that hands each tapped list item to its view model to open that point's
 * options menu.
 */
namespace Syrovio.Bt.Core.Views.Hcl
{
    using Common;
    using Common.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using ViewModels.Hcl;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HclConfigurationView : BaseView
    {
        public HclConfigurationView()
        {
            this.InitializeComponent();
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A non-point item passes null; a mismatched DataContext makes the tap a no-op.
            var hvm = e.Item as HclPointViewModel;
            (this.DataContext as HclConfigurationViewModel)?.ShowPointOptionsMenu(hvm);
        }
    }
}
