// Stand-in for MvvmCross (ViewModels/MvxApplication): the app object a setup creates and initializes; Initialize
// registers the app's services and its start (RegisterAppStart).
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public abstract class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>Makes the screen of <typeparamref name="TViewModel"/> the app's start (IMvxAppStart).</summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart>(
                () => new MvxAppStart<TViewModel>(Mvx.IoCProvider.Resolve<IMvxNavigationService>()));
        }
    }
}
