/*
 * Master-detail shell that MvvmCross can use as a view, and that reports its lifecycle to the view
 * model: each binding-context change calls Loaded, and each appearance calls Resumed.
 */
using MvvmCross.Base;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Syrovio.T4TField.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class MasterDetailView : MasterDetailPage, IMvxView, IMvxDataConsumer
    {
        public MasterDetailView()
        {
            this.InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.SetBinding(TitleProperty, "Title");
            // A context that is not a BaseViewModel still gets the Title binding, but no lifecycle
            // call.
            if (this.BindingContext is BaseViewModel tmp)
            {
                tmp.Loaded();
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (this.BindingContext is BaseViewModel tmp)
            {
                tmp.Resumed();
            }
        }
        /// <summary>
        /// These are plain stored values, and nothing here links them to BindingContext.
        /// </summary>
        public IMvxViewModel ViewModel { get; set; }
        public object DataContext { get; set; }
    }
}
