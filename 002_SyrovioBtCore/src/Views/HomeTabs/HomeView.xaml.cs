/*
 * Hosts a tabbed home screen of three tab pages: control, scenes and notifications, each built
 * with its own view model in the constructor. A bindable SupportsScenes flag, bound to the data
 * context, adds or removes the scenes tab at runtime while keeping notifications last. On Android,
 * appearing and disappearing switch the swipe gesture of the root master-detail page on and off.
 * Appearing, the back button and GoHome all return to the first tab.
 */
using MvvmCross;
using Syrovio.Bt.Core.ViewPresenter;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.HomeTabs;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.HomeTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : BaseTabbedView
    {
        /// <summary>
        /// The tab pages are kept in fields so the SupportsScenes callback can remove and re-add
        /// the same instances.
        /// </summary>
        Page _controlTabView;

        Page _scenesTabView;

        Page _notificationsTabView;

        public static readonly BindableProperty PageIndexProperty =
            BindableProperty.Create("PageIndex", typeof(int), typeof(HomeView), 0, BindingMode.TwoWay, null,
            (bindable, value, newValue) =>
            {
                var control = (HomeView)bindable;
            });

        /// <summary>
        /// The default of true matches the constructor, which adds the scenes tab.
        /// </summary>
        public static readonly BindableProperty SupportsScenesProperty =
            BindableProperty.Create("SupportsScenes", typeof(bool), typeof(HomeView), true, BindingMode.TwoWay, null,
            (bindable, value, newValue) =>
            {
                var control = (HomeView)bindable;
                if ((bool)newValue)
                {
                    // The Contains checks make a repeated true or false a no-op, so the tab is
                    // never added twice or removed when absent.
                    if(!control.Children.Contains(control._scenesTabView))
                    { 
                        // On Android, notifications is taken off and appended again after scenes
                        // to keep the order control, scenes, notifications. On iOS, scenes is
                        // inserted directly at index 1. Other platforms are left unchanged.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            control.Children.Remove(control._notificationsTabView);
                            control.Children.Add(control._scenesTabView);
                            control.Children.Add(control._notificationsTabView);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            control.Children.Insert(1, control._scenesTabView);
                        }
                    }
                }
                else
                {
                    if (control.Children.Contains(control._scenesTabView))
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            control.Children.Remove(control._notificationsTabView);
                            control.Children.Remove(control._scenesTabView);
                            control.Children.Add(control._notificationsTabView);
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        { 
                            control.Children.Remove(control._scenesTabView);
                        }
                    }
                }
            });


        public HomeView()
        {
            InitializeComponent();

            _controlTabView = new ControlTabView { DataContext = new ControlTabViewModel() };
            _scenesTabView = new ScenesTabView { DataContext = new ScenesTabViewModel() };
            _notificationsTabView = new NotificationsTabView { DataContext = new NotificationsTabViewModel() };

            // This binds to a SupportsScenes property on the binding context. The tab fields are
            // assigned just above, so the callback already has them when the binding pushes a
            // value.
            this.SetBinding(HomeView.SupportsScenesProperty, "SupportsScenes");

            // The callbacks never move the control tab, so it stays at Children[0], which GoHome
            // and the back button rely on.
            Children.Add(_controlTabView);
            Children.Add(_scenesTabView);
            Children.Add(_notificationsTabView);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                // The master menu can be swiped open only while this view is shown; OnDisappearing
                // turns it off again.
                ServiceUtils.GetService<MasterDetailViewPresenter>().RootMasterDetailPage.IsGestureEnabled = true;
            }
            GoHome();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                // the master-detail may be dismissed 
                // so we have to handle this case safely here
                var masterDetailPage = ServiceUtils.GetService<MasterDetailViewPresenter>().RootMasterDetailPage;

                if (masterDetailPage != null)
                {
                    masterDetailPage.IsGestureEnabled = false;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // On the first tab, Android closes the app and the base handler still runs. From any
            // other tab, back selects the first tab, and returning true marks the press as
            // handled.
            if (CurrentPage == Children[0])
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    ServiceUtils.GetService<IAndroidUtils>().CloseApp();
                }
            }
            else
            {
                CurrentPage = Children[0];
                return true;
            }
            
            return base.OnBackButtonPressed();
        }

        public void GoHome()
        {
            CurrentPage = Children[0];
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
    }
}
