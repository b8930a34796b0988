/*
 * The thin bar at the top of a page that shows the connection state of the active controller:
 * its background takes the offline, demo or online colour of the app style, and while
 * WorkingProgress is set (e.g. during a scan) a bar in the state's foreground colour covers it.
 */
using Syrovio.Bt.Core.Contracts;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class ConnectionStatusIndicator : ContentView
    {
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(ControllerState), typeof(ConnectionStatusIndicator), ControllerState.Offline,
                propertyChanged: (bindable, oldValue, newValue) => ((ConnectionStatusIndicator)bindable).UpdateAppearance());

        public static readonly BindableProperty WorkingProgressProperty =
            BindableProperty.Create(nameof(WorkingProgress), typeof(bool), typeof(ConnectionStatusIndicator), false,
                propertyChanged: (bindable, oldValue, newValue) => ((ConnectionStatusIndicator)bindable).UpdateAppearance());

        private readonly BoxView _progressBar;

        public ConnectionStatusIndicator()
        {
            HeightRequest = Styles.ConnectionStatusIndicatorHeight.Value;
            VerticalOptions = LayoutOptions.Start;
            _progressBar = new BoxView { IsVisible = false };
            Content = _progressBar;
            UpdateAppearance();
        }

        public ControllerState State
        {
            get => (ControllerState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public bool WorkingProgress
        {
            get => (bool)GetValue(WorkingProgressProperty);
            set => SetValue(WorkingProgressProperty, value);
        }

        private void UpdateAppearance()
        {
            switch (State)
            {
                case ControllerState.Online:
                    BackgroundColor = Styles.ConnectionStatusIndicatorBackground_OnLine;
                    _progressBar.Color = Styles.ConnectionStatusIndicatorColor_OnLine;
                    break;
                case ControllerState.Demo:
                    BackgroundColor = Styles.ConnectionStatusIndicatorBackground_Demo;
                    _progressBar.Color = Styles.ConnectionStatusIndicatorColor_Demo;
                    break;
                default:
                    BackgroundColor = Styles.ConnectionStatusIndicatorBackground_OffLine;
                    _progressBar.Color = Styles.ConnectionStatusIndicatorColor_OffLine;
                    break;
            }

            _progressBar.IsVisible = WorkingProgress;
        }
    }
}
