// Stand-in for MvvmCross (Base/IMvxDataConsumer): something that holds a data context (a view's view model).
namespace MvvmCross.Base
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }
}
