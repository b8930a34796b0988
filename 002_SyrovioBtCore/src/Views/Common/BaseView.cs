/*
 * Base of the app's pages. It ties a page to the lifecycle of its view model like BaseTabbedView:
 * a new binding context binds the title and marks the model loaded, a back press closes the
 * model, and on disappearing the navigation stack decides whether the model is suspended or
 * cleaned up. It adds the platform's own toolbar items, lays the connection status indicator over
 * the first row that the page's grid keeps free for it, and evaluates the [Permission] attributes
 * of the page, of its view model and of the views and cells it holds: a screen the app type may
 * not show is hidden and closed, such a view or cell is not shown.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using MvvmCross.Forms.Views;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common
{
    public class BaseView : MvxContentPage
    {
        private ConnectionStatusIndicator _connectionStatusIndicator;

        public BaseView()
        {
            AndroidToolbarItems.CollectionChanged += (sender, e) => OnPlatformToolbarItemsChanged(e, Device.RuntimePlatform != Device.iOS);
            IosToolbarItems.CollectionChanged += (sender, e) => OnPlatformToolbarItemsChanged(e, Device.RuntimePlatform == Device.iOS);
            DescendantAdded += (sender, e) => HideIfNotPermitted(e.Element);
        }

        /// <summary>
        /// The page is shown as a tab of a tabbed page (BaseTabbedView), which starts and loads its model.
        /// </summary>
        public bool IsTab { get; set; }

        /// <summary>
        /// The page's content, under another name some pages use.
        /// </summary>
        public View ContentView
        {
            get => Content;
            set => Content = value;
        }

        /// <summary>
        /// Toolbar items shown on Android (and on every platform other than iOS).
        /// </summary>
        public ObservableCollection<ToolbarItem> AndroidToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

        /// <summary>
        /// Toolbar items shown on iOS only.
        /// </summary>
        public ObservableCollection<ToolbarItem> IosToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

        /// <summary>
        /// True when no [Permission] of the page or of its view model excludes the running app type.
        /// </summary>
        public bool IsPermissionGranted => IsPermitted(GetType()) && (DataContext == null || IsPermitted(DataContext.GetType()));

        /// <summary>
        /// True when no [Permission] of the page, view model, view or cell type excludes the running app type.
        /// </summary>
        internal static bool IsPermitted(System.Type type) =>
            type.GetCustomAttributes<PermissionAttribute>(true).All(permission => permission.IsPermissionGranted);

        protected virtual ConnectionStatusIndicator CreateConnectionStatusIndicator()
        {
            var indicator = new ConnectionStatusIndicator();
            indicator.SetBinding(ConnectionStatusIndicator.StateProperty, "CurrentDeviceState");
            return indicator;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ContentProperty.PropertyName)
            {
                AddConnectionStatusIndicator();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (string.IsNullOrEmpty(Title))
            {
                SetBinding(TitleProperty, new Binding("Title"));
            }

            var viewModel = DataContext as BaseViewModel;
            if (!IsPermissionGranted)
            {
                if (Content != null)
                {
                    Content.IsVisible = false;
                }
                viewModel?.Close();
                return;
            }
            // The tabbed page a tab belongs to starts and loads the tab's model itself.
            if (!IsTab)
            {
                viewModel?.Loaded();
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
            return Navigation.NavigationStack.Count != 1 || base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var viewModel = DataContext as BaseViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Still on the stack and covered (by a pushed page or a modal) or the root: suspended; taken off the stack: cleaned up.
            var isEntered = Navigation.NavigationStack.Contains(this) || Navigation.ModalStack.Any(page => page == this || (page as NavigationPage)?.RootPage == this);
            var isRoot = Navigation.NavigationStack.Count <= 1;
            var isLeaving = Navigation.NavigationStack.LastOrDefault() == this;
            var isCovered = Navigation.ModalStack.LastOrDefault() is Page modal && modal != this && (modal as NavigationPage)?.Navigation.NavigationStack.Contains(this) != true;
            if (IsTab || (isEntered && (!isLeaving || isRoot || isCovered)))
            {
                viewModel.Suspended();
            }
            else
            {
                viewModel.Cleanup();
            }
        }

        /// <summary>
        /// A view or cell of the page whose [Permission] excludes the running app type is not shown.
        /// </summary>
        internal static void HideIfNotPermitted(Element element)
        {
            if (IsPermitted(element.GetType()))
            {
                return;
            }
            if (element is VisualElement visualElement)
            {
                visualElement.IsVisible = false;
            }
            else if (element is ViewCell viewCell && viewCell.View != null)
            {
                viewCell.View.IsVisible = false;
            }
        }

        private void OnPlatformToolbarItemsChanged(NotifyCollectionChangedEventArgs e, bool isThisPlatform)
        {
            if (!isThisPlatform || e.NewItems == null)
            {
                return;
            }
            foreach (ToolbarItem item in e.NewItems)
            {
                ToolbarItems.Add(item);
            }
        }

        private void AddConnectionStatusIndicator()
        {
            if (!(Content is Grid grid) || grid.RowDefinitions.Count == 0
                || !grid.RowDefinitions[0].Height.Equals(Styles.ConnectionStatusIndicatorHeight)
                || (_connectionStatusIndicator != null && grid.Children.Contains(_connectionStatusIndicator)))
            {
                return;
            }
            _connectionStatusIndicator = _connectionStatusIndicator ?? CreateConnectionStatusIndicator();
            Grid.SetRow(_connectionStatusIndicator, 0);
            Grid.SetColumnSpan(_connectionStatusIndicator, System.Math.Max(1, grid.ColumnDefinitions.Count));
            grid.Children.Add(_connectionStatusIndicator);
        }
    }
}
