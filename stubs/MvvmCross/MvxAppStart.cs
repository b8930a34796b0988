// Stand-in for MvvmCross (ViewModels/MvxAppStart<TViewModel>): opens the screen of TViewModel through the navigation
// service, once.
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Unlike MvvmCross, StartAsync takes no hint and runs no app startup step before it navigates.
    /// </summary>
    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public MvxAppStart(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public bool IsStarted { get; private set; }

        public Task StartAsync()
        {
            if (IsStarted)
            {
                return Task.CompletedTask;
            }
            IsStarted = true;
            return _navigationService.Navigate<TViewModel>();
        }
    }
}
