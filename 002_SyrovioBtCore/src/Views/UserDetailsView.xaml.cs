/*
 * Page code-behind that swallows back-button presses while its bound view model is modal, and
 * otherwise falls back to the base page handling.
 */
using MvvmCross.Base;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetailsView: Common.BaseView
    {
        public UserDetailsView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (((IMvxDataConsumer)BindingContext).DataContext is UserDetailsViewModel vm)
            {
                if (vm.IsModal)
                {
                    // Returning true marks the press as handled, so navigation does not pop this
                    // page.
                    return true;
                }
            }
            
            return base.OnBackButtonPressed();
        }
    }
}
