// Stand-in for MvvmCross (ViewModels/IMvxAppStart): what the platform runs once the setup is done: the app's first screen.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        Task StartAsync();
    }
}
