// Stand-in for MvvmCross (Presenters/IMvxViewPresenter, MvxViewPresenter): shows views for view models.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
    }

    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        public abstract Task<bool> Show(MvxViewModelRequest request);
    }
}
