namespace Syrovio.T4TField.Maui.Pages
{
    /// <summary>
    /// Base of the app's pages: passes the page's life on to its BaseViewModel (Start and Loaded the
    /// first time it appears, Resumed each time, Suspended when it is hidden, Cleanup when it is
    /// popped).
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
            }
        }

        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            base.OnNavigatedFrom(args);

            // The page has left the navigation stack: its view model lets go of what it holds.
            if (args.NavigationType is NavigationType.Pop or NavigationType.PopToRoot or NavigationType.Remove
                && BindingContext is BaseViewModel viewModel)
            {
                _started = false;
                _ = viewModel.Cleanup();
            }
        }
    }
}
