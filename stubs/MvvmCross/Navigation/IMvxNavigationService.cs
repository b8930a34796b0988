// Stand-in for MvvmCross (Navigation/IMvxNavigationService): opens the screen of a view model.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
    }
}
