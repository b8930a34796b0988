namespace Syrovio.T4TField.Maui.Pages
{
    /// <summary>
    /// Base of the app's pages: passes the page's life on to its BaseViewModel.
    /// </summary>
    public class BaseView : ContentPage
    {
        private bool _started;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is BaseViewModel viewModel)
            {
                if (!_started)
                {
                    _started = true;
                    viewModel.Start();
                    viewModel.Loaded();
                }

                viewModel.Resumed();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is BaseViewModel viewModel)
            {
                viewModel.Suspended();

                if (Navigation.NavigationStack.Contains(this) == false && Navigation.ModalStack.Contains(this) == false)
                {
                    _started = false;
                    _ = viewModel.Cleanup();
                }
            }
        }
    }
}
