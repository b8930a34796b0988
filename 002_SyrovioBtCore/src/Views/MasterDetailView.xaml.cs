/*
 * Root master-detail page that MvvmCross shows without a navigation wrapper or back history; when
 * its binding context changes it binds the page title and tells the view model it has loaded.
 */
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Forms.Presenters.Attributes;
using Syrovio.Bt.Core.ViewModels.Common;
using MvvmCross.Logging;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Views
{
    [MvxMasterDetailPagePresentation(masterDetailPosition: MasterDetailPosition.Root, WrapInNavigationPage = false, NoHistory = true)]
    public partial class MasterDetailView : MvxMasterDetailPage
    {
        protected readonly IMvxLog MvxLogger;
        public MasterDetailView()
        {
            InitializeComponent();
            MvxLogger = ServiceUtils.GetService<IMvxLog>();
            // Swiping to open the master pane is turned off only on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                IsGestureEnabled = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MvxLogger.Debug("V " + GetType().Name + " OnAppearing");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs on every binding-context change; Loaded is called only when the data context is
            // a BaseViewModel, and is skipped otherwise.
            SetBinding(TitleProperty, new Binding("Title"));
            (BindingContext.DataContext as BaseViewModel)?.Loaded();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
