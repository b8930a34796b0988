// Stand-in for MvvmCross (Presenters/IMvxViewPresenter, MvxViewPresenter): shows and closes views for view models.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        public abstract Task<bool> Show(MvxViewModelRequest request);

        public abstract Task<bool> Close(IMvxViewModel viewModel);
    }
}
