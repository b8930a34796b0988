// Stand-in for MvvmCross (ViewModels/IMvxViewModel, MvxViewModel): the view-model lifecycle a presenter drives.
namespace MvvmCross.ViewModels
{
    /// <summary>
    /// MvvmCross's interface also declares Prepare, Initialize and ViewDestroy, which this stub
    /// leaves out.
    /// </summary>
    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void Start();
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void Start()
        {
        }
    }
}
