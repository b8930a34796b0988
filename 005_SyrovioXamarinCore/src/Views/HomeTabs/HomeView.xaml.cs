/*
 * Presents a tabbed home page made of three child pages: control, scenes and notifications. The
 * constructor creates them in that order, each with its own view model. A bindable flag inserts
 * the scenes tab at index 1 or removes it, which leaves the control tab at index 0. On Android,
 * appearing turns on the master-detail swipe gesture and disappearing turns it off. Appearing also
 * selects the first tab, and a back press on any other tab returns to the first one.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Common.Model;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.ViewPresenter;

namespace Syrovio.Xamarin.Core.Views.HomeTabs
{
    public partial class HomeView : BaseTabbedView
    {
        public static readonly BindableProperty PageIndexProperty =
            BindableProperty.Create(nameof(PageIndex), typeof(int), typeof(HomeView), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var homeViewPage = (HomeView)bindable;      
                });

        /// <summary>
        /// Defaults to false, but the constructor always adds the scenes tab, so it stays visible
        /// until the flag is set to false.
        /// </summary>
        public static readonly BindableProperty SupportsScenesProperty =
            BindableProperty.Create(nameof(SupportsScenes), typeof(bool), typeof(HomeView), false, BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                {
                    var homeViewPage = (HomeView)bindable;
                    if ((bool)newValue)
                    {
                        // The Contains guard makes setting true again a no-op, so the tab is never
                        // added twice.
                        if (!homeViewPage.Children.Contains(homeViewPage._scenesTabView))
                        {
                            // Index 1 puts the tab back between control and notifications. For
                            // example, [control, notifications] becomes [control, scenes,
                            // notifications].
                            homeViewPage.Children.Insert(1, homeViewPage._scenesTabView);
                        }
                    }
                    else
                    {
                        if (homeViewPage.Children.Contains(homeViewPage._scenesTabView))
                        {
                            homeViewPage.Children.Remove(homeViewPage._scenesTabView);
                        }
                    }
                });

        private Page _controlTabView;
        /// <summary>
        /// Held in a field even while removed from Children, so it can be put back with the same
        /// page and view model.
        /// </summary>
        private Page _scenesTabView;
        private Page _notificationsTabView;

        /// <summary>
        /// Creates a new instance of <see cref="HomeView" /> with required views.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();

            _controlTabView = new ControlTabView
            {
                BindingContext = new ControlTabViewModel()
            };
            _scenesTabView = new ScenesTabView
            {
                BindingContext = new ScenesTabViewModel()
            };
            _notificationsTabView = new NotificationsTabView
            {
                BindingContext = new NotificationsTabViewModel()
            };
            // Insertion order fixes the indexes. Children[0] is the control tab, which GoHome and
            // the back handling treat as home.
            Children.Add(_controlTabView);
            Children.Add(_scenesTabView);
            Children.Add(_notificationsTabView);
        }

        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public bool SupportsScenes
        {
            get { return (bool)GetValue(SupportsScenesProperty); }
            set { SetValue(SupportsScenesProperty, value); }
        }

        /// <summary>
        /// Occurs when the page has appeared and enables swipe (back) gesture on MasterDetailPage.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                // The presenter is resolved from the Mvx container on each appearance.
                var masterDetailPresenter = Mvx.Resolve<MasterDetailViewPresenter>();
                masterDetailPresenter.RootMasterDetailPage.IsGestureEnabled = true;
            }

            // Appearing always resets the selection, so coming back to this page shows the first
            // tab rather than the last one chosen.
            GoHome();
        }

        /// <summary>
        /// Occurs when the page has disappeared and disables swipe (back) gesture on MasterDetailPage.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                var masterDetailPresenter = Mvx.Resolve<MasterDetailViewPresenter>();
                // The root page is null-checked here before the gesture is turned off.
                if (masterDetailPresenter.RootMasterDetailPage != null)
                    masterDetailPresenter.RootMasterDetailPage.IsGestureEnabled = false;
            }
        }
        
        #region Android implementation for back navigation        

        /// <summary>
        /// Processes back presses on Android phone. Navigates back to the first tab or terminates application when needed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {         
            // On the first tab, Android closes the app through the platform utility, and the base
            // result is still returned.
            if (CurrentPage == Children[0])
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    Mvx.Resolve<IAndroidUtils>().CloseApp();
                }                
            }
            else
            {
                CurrentPage = Children[0];
                // Returning true marks the press as handled, so the page itself is not popped.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Navigates to first page - "homepage".
        /// </summary>
        public void GoHome()
        {
            // Selects the control tab, as long as the child order set in the constructor is
            // unchanged.
            CurrentPage = Children[0];
        }

        #endregion
    }
}
