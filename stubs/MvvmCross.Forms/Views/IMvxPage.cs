// Stand-in for MvvmCross.Forms (Views/IMvxPage): a page whose binding context holds its view model.
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage : IMvxDataConsumer
    {
        IMvxBindingContext BindingContext { get; set; }
        IMvxViewModel ViewModel { get; set; }
    }
}
