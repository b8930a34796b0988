/*
 * Popup page that releases its view model once it leaves the screen: OnDisappearing runs
 * CloseProgrammingViewModel, which closes the context, drops it and the content, then forces a
 * garbage collection. The background-click and back-button overrides only defer to the popup base.
 */
using Syrovio.T4TField.ViewModels;
using Xamarin.Forms;

using Syrovio.T4TField;
using Syrovio.T4TField.Utils;
using SlideOverKit;
using System;
using Rg.Plugins.Popup.Pages;

namespace Syrovio.T4TField.Views
{
    public partial class ProgrammingView : PopupView
    {
        public ProgrammingView()
        {
            InitializeComponent();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        void CloseProgrammingViewModel()
        {
            var viewModel = BindingContext as ProgrammingViewModel;
            // A null or other context type skips Close but is still cleared below.
            if (viewModel != null)
            {
                viewModel.Close();
            }
            BindingContext = null;
            Content = null;
            GC.Collect();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CloseProgrammingViewModel();
        }
    }
}
