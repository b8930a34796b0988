/*
 * Ties a tabbed page to the lifecycle of its view models. When a binding context arrives, the page
 * binds its title, marks its own model loaded, and starts and loads each tab's model. A back press
 * closes the page's model. On disappearing, the navigation stack decides whether that model is
 * only suspended or cleaned up.
 */
using System.Linq;
using MvvmCross.Logging;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common
{
    public class BaseTabbedView : ExTabbedPage
    {
        protected readonly IMvxLog MvxLogger;

        public BaseTabbedView()
        {
            MvxLogger = ServiceUtils.GetService<IMvxLog>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MvxLogger.Debug("V " + GetType().Name + " OnAppearing");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetBinding(TitleProperty, new Binding("Title"));

            (DataContext as BaseViewModel)?.Loaded();
            // Tabs whose binding context is not a BaseViewModel yield null and are skipped; each
            // of the others gets Start before Loaded.
            var childModels = from tab in Children select tab.BindingContext as BaseViewModel;
            foreach (var childModel in childModels)
            {
                if (childModel == null)
                {
                    continue;
                }
                childModel.Start();
                childModel.Loaded();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = DataContext as BaseViewModel;
            if (viewModel == null)
            {
                return base.OnBackButtonPressed();
            }
            viewModel.Close();
            // Returning true marks the press as handled, so below the root only the Close call
            // acts on it; at the root the base result decides.
            return Navigation.NavigationStack.Count != 1 || base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            var viewModel = DataContext as BaseViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The model is suspended when the page is still on the stack and either another page
            // covers it or it is the root; otherwise Cleanup runs, e.g. after a pop from [A, this]
            // that leaves [A].
            var isEntered = Navigation.NavigationStack.Contains(this);
            var isRoot = Navigation.NavigationStack.Count == 1;
            var isLeaving = Navigation.NavigationStack.Last() == this;
		    if (isEntered && (!isLeaving || isRoot))
            {
                viewModel.Suspended();
            }
            else
            {
                viewModel.Cleanup();
            }
        }
    }
}
