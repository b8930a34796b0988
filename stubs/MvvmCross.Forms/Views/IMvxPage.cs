// Stand-in for MvvmCross.Forms (Views/IMvxPage): a page whose binding context holds its view model.
using MvvmCross.Base;

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage : IMvxDataConsumer
    {
    }
}
