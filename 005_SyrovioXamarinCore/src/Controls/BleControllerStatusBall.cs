/*
 * Shows a 16-unit connection indicator by stacking two state images, a blink image and a spinner
 * in one grid cell and toggling which is visible. Setting the bindable status calls UpdateState,
 * which switches the visuals on the main thread. The Blinking state starts a fade loop tied to a
 * CancellationTokenSource kept in _tokenSource. Every other state calls StopBlinking, which
 * cancels that source, and the loop then hides the blink image and disposes its own source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;

namespace Syrovio.Xamarin.Core.Controls
{
    public class BleControllerStatusBall : ContentView
    {
        /// <summary>
        /// The default is Disconnected. Assigning a different value calls UpdateState, but the
        /// default itself never raises the change callback.
        /// </summary>
        public static readonly BindableProperty BleControllerStatusProperty =
            BindableProperty.Create("BleControllerStatus",
                typeof(BleControllerStatus),
                typeof(BleControllerStatusBall),
                BleControllerStatus.Disconnected,
                propertyChanged: (bindable, value, newValue) => { ((BleControllerStatusBall) bindable).UpdateState(); });

        private readonly ActivityIndicator _activityIndicator;
        private readonly Grid _grid;
        private readonly Image _imageBlinkingOn;
        private readonly Image _imageConnected;
        private readonly Image _imageNotConnected;
        /// <summary>
        /// Holds a value only while a blink loop runs. StopBlinking clears it before cancelling,
        /// and it is never disposed here because Blink owns disposal.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public BleControllerStatusBall()
        {
            _grid = new Grid {HeightRequest = 16, WidthRequest = 16};
            _imageConnected = new Image {Source = "connected.png", HeightRequest = 16, BackgroundColor = Color.Transparent, IsVisible = false};
            _imageNotConnected = new Image {Source = "notconnected.png", HeightRequest = 16, BackgroundColor = Color.Transparent};
            _imageBlinkingOn = new Image {Source = "blinkon.png", HeightRequest = 16, BackgroundColor = Color.Transparent, IsVisible = false};
            _activityIndicator = new ActivityIndicator {HeightRequest = 16, Color = Styles.ActivityIndicatorColor};
            // All four children share cell 0,0, so they overlap and visibility alone decides which
            // one shows.
            _grid.Children.Add(_imageConnected, 0, 0);
            _grid.Children.Add(_imageNotConnected, 0, 0);
            _grid.Children.Add(_imageBlinkingOn, 0, 0);
            _grid.Children.Add(_activityIndicator, 0, 0);

            Content = _grid;
        }

        public BleControllerStatus Status { get; set; }

        public BleControllerStatus BleControllerStatus
        {
            get { return (BleControllerStatus) GetValue(BleControllerStatusProperty); }
            set { SetValue(BleControllerStatusProperty, value); }
        }

        private void UpdateState()
        {
            // Visibility and animation changes are queued onto the main thread, so the property
            // may be set from a background callback without touching views off the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (BleControllerStatus)
                {
                    case BleControllerStatus.Connected:
                        _imageConnected.IsVisible = true;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StopBlinking();
                        break;
                    case BleControllerStatus.Disconnected:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = true;
                        _activityIndicator.IsRunning = false;
                        StopBlinking();
                        break;
                    case BleControllerStatus.Connecting:
                    case BleControllerStatus.Disconnecting:
                    case BleControllerStatus.Busy:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = true;
                        StopBlinking();
                        break;
                    case BleControllerStatus.Blinking:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StartBlinking();
                        break;
                    default:
                        // A value outside the listed states throws inside the queued main-thread
                        // action, not in the setter.
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        private void StartBlinking()
        {
            _tokenSource = new CancellationTokenSource();
            Blink(_tokenSource);
        }

        private void StopBlinking()
        {
            if (_tokenSource != null)
            {
                // Nulling the field before Cancel means a later StartBlinking gets a fresh source,
                // while the old loop still holds its own source and disposes it.
                var tokenSourceLocal = _tokenSource;
                _tokenSource = null;
                tokenSourceLocal.Cancel();
            }
        }

        private async void Blink(CancellationTokenSource tokenSource)
        {
            _imageBlinkingOn.IsVisible = true;
            var on = true;
            // Cancellation is checked only between fades, so after Cancel the current fade of up
            // to 500 ms finishes before the loop exits.
            while (!tokenSource.IsCancellationRequested)
            {
                // Each pass fades the opacity to 0 or back to 1 over 500 ms, so one full off-on
                // cycle takes 1 second. ConfigureAwait(true) keeps the continuation on the UI
                // context.
                await _imageBlinkingOn.FadeTo(on ? 0 : 1, 500).ConfigureAwait(true);
                on = !on;
            }
            if (_tokenSource == null)
            {
                _imageBlinkingOn.IsVisible = false;
            }
            tokenSource.Dispose();
        }
    }
}
