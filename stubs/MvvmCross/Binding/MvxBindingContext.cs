// Stand-in for MvvmCross (Binding/BindingContext): a view's binding context, which holds its view model.
using MvvmCross.Base;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext : IMvxDataConsumer
    {
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private object _dataContext;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                {
                    return;
                }
                _dataContext = value;
            }
        }
    }
}
