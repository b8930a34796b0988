// Stand-in for MvvmCross (ViewModels/MvxApplication): the app object a setup creates and initializes.
namespace MvvmCross.ViewModels
{
    public abstract class MvxApplication
    {
        public virtual void Initialize()
        {
        }
    }
}
