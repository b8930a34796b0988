/*
 * Hosts a master-detail page whose title binds to the binding context's Title and which calls
 * Loaded and Resumed on a BaseViewModel context.
 */
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class MasterDetailView : MasterDetailPage
    {
        public MasterDetailView()
        {
            InitializeComponent();

            // On iOS the master pane can't be swiped open; other platforms keep the default
            // gesture.
            if(Device.RuntimePlatform == Device.iOS)
            {
                IsGestureEnabled = false;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // This runs on every context change, so Loaded fires once per new context; a
            // non-BaseViewModel context still gets the Title binding.
            SetBinding(TitleProperty, new Binding("Title"));
            (BindingContext as BaseViewModel)?.Loaded();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as BaseViewModel)?.Resumed();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
    }
}
