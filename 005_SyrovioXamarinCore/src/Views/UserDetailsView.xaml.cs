/*
 * Blocks the back button while the bound user-details view model reports modal; otherwise uses the
 * inherited back handling.
 */
using Xamarin.Forms;

using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.ViewModels;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class UserDetailsView : BaseView
    {
        public UserDetailsView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as UserDetailsViewModel;
            // Returning true marks the press as handled; a missing or other view model falls
            // through to the base.
            if (viewModel != null && viewModel.IsModal)
                return true;

            return base.OnBackButtonPressed();
        }
    }
}
