/*
 * Indicates Bluetooth controller state by overlaying a connected image, a not-connected image, a
 * blink image and a spinner in a single grid cell and showing only the ones that match the current
 * status. A change to the bindable status leads to UpdateState on the main thread. Blinking starts
 * an animation loop governed by the CancellationTokenSource in _tokenSource. Any other state stops
 * that loop through StopBlinking, and the loop itself hides the blink image and disposes the
 * source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;

namespace Syrovio.Xamarin.Core.Controls
{
    public class BtControllerStatusBall : ContentView
    {
        /// <summary>
        /// Defaults to Disconnected. Only a change to a different value runs UpdateState; the
        /// default raises no callback.
        /// </summary>
        public static readonly BindableProperty BtControllerStatusProperty =
            BindableProperty.Create("BtControllerStatus",
                typeof(BtControllerStatus),
                typeof(BtControllerStatusBall),
                BtControllerStatus.Disconnected,
                propertyChanged: (bindable, value, newValue) => { ((BtControllerStatusBall) bindable).UpdateState(); });

        private readonly ActivityIndicator _activityIndicator;
        private readonly Grid _grid;
        private readonly Image _imageBlinkingOn;
        private readonly Image _imageConnected;
        private readonly Image _imageNotConnected;
        /// <summary>
        /// Non-null only while blinking is active. Ownership passes to the Blink loop, which
        /// disposes the source once it sees the cancellation.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public BtControllerStatusBall()
        {
            _grid = new Grid {HeightRequest = 16, WidthRequest = 16};
            _imageConnected = new Image {Source = "connected.png", HeightRequest = 16, BackgroundColor = Color.Transparent, IsVisible = false};
            _imageNotConnected = new Image {Source = "notconnected.png", HeightRequest = 16, BackgroundColor = Color.Transparent};
            _imageBlinkingOn = new Image {Source = "blinkon.png", HeightRequest = 16, BackgroundColor = Color.Transparent, IsVisible = false};
            _activityIndicator = new ActivityIndicator {HeightRequest = 16, Color = Styles.ActivityIndicatorColor};
            // Every child is placed in row 0, column 0, so the children sit on top of each other
            // and IsVisible and IsRunning pick what appears.
            _grid.Children.Add(_imageConnected, 0, 0);
            _grid.Children.Add(_imageNotConnected, 0, 0);
            _grid.Children.Add(_imageBlinkingOn, 0, 0);
            _grid.Children.Add(_activityIndicator, 0, 0);

            Content = _grid;
        }


        public BtControllerStatus Status { get; set; }

        public BtControllerStatus BtControllerStatus
        {
            get { return (BtControllerStatus) GetValue(BtControllerStatusProperty); }
            set { SetValue(BtControllerStatusProperty, value); }
        }

        private void UpdateState()
        {
            // The switch runs later on the main thread rather than inside the setter, so view
            // properties are always changed on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (BtControllerStatus)
                {
                    case BtControllerStatus.Connected:
                        _imageConnected.IsVisible = true;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StopBlinking();
                        break;
                    case BtControllerStatus.Disconnected:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = true;
                        _activityIndicator.IsRunning = false;
                        StopBlinking();
                        break;
                    case BtControllerStatus.Connecting:
                    case BtControllerStatus.Disconnecting:
                    // The three transitional states share one look: both images are hidden and
                    // only the running spinner shows.
                    case BtControllerStatus.Busy:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = true;
                        StopBlinking();
                        break;
                    case BtControllerStatus.Blinking:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StartBlinking();
                        break;
                    default:
                        // An unlisted enum value throws from the main-thread callback, after the
                        // setter has already returned.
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
                // The field is cleared before cancelling, so the running loop keeps its own
                // reference and is the only one that disposes it.
                var tokenSourceLocal = _tokenSource;
                _tokenSource = null;
                tokenSourceLocal.Cancel();
            }
        }

        private async void Blink(CancellationTokenSource tokenSource)
        {
            _imageBlinkingOn.IsVisible = true;
            var on = true;
            // The token is tested only between fades, so a stop takes effect after the current 500
            // ms fade ends.
            while (!tokenSource.IsCancellationRequested)
            {
                // The target alternates 0, 1, 0 and so on, each over 500 ms, giving a one-second
                // blink period. The continuation resumes on the UI context.
                await _imageBlinkingOn.FadeTo(on ? 0 : 1, 500).ConfigureAwait(true);
                on = !on;
            }
            // A loop started after this one was stopped owns the blink image now.
            if (_tokenSource == null)
                _imageBlinkingOn.IsVisible = false;
            tokenSource.Dispose();
        }

    }
}
