/*
 * Code-behind for an MvvmCross content page whose attribute tells the presenter to show it in the
 * master pane of a master-detail page.
 */
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Syrovio.Bt.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
	public partial class MasterDetailViewMaster : MvxContentPage
    {
        public MasterDetailViewMaster()
        {
            // Builds the page's controls from its compiled XAML; code that uses named elements
            // must run after this call.
            InitializeComponent();
        }
    }
}
