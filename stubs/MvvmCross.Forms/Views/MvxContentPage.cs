// Stand-in for MvvmCross.Forms (Views/MvxContentPage): a ContentPage bound to a view model. Setting DataContext sets
// the Forms binding context too; appearing and disappearing reach the view model's lifecycle.
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public class MvxContentPage : ContentPage, IMvxPage
    {
        private IMvxBindingContext _bindingContext;

        public new IMvxBindingContext BindingContext
        {
            get => _bindingContext ?? (_bindingContext = new MvxBindingContext());
            set => _bindingContext = value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set
            {
                BindingContext.DataContext = value;
                base.BindingContext = value;
            }
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        protected override void OnAppearing()
        {
            ViewModel?.ViewAppearing();
            base.OnAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            ViewModel?.ViewDisappearing();
            base.OnDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }
}
