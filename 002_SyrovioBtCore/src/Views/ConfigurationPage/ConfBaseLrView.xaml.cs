/*
 * Rebuilds the row of group views on every binding-context change, adding one child per group view
 * model and binding each child to its model.
 */
using Syrovio.Bt.Core.ViewModels.ConfigurationPage;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfBaseLrView : ContentView
    {
        public ConfBaseLrView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Clearing first stops views from an earlier context piling up, and a null or
            // other-typed context leaves the container empty.
            ConfBaseLrGroups.Children.Clear();
            if (BindingContext is ConfigurationBaseViewModel configurationBaseViewModel)
            {
                foreach (var confBaseLrGroupsViewModel in configurationBaseViewModel.ConfBaseLrGroupsViewModels)
                {
                    ConfBaseLrGroups.Children.Add(new ConfBaseLrGroupsView(){BindingContext = confBaseLrGroupsViewModel});
                }
            }

            base.OnBindingContextChanged();
        }
    }
}
