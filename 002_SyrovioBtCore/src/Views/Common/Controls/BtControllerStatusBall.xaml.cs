/*
 * Draws a 16-unit indicator for a BtControllerStatus value using one grid cell that holds a
 * connected image, a not-connected image, a blink overlay and a spinner. A status change posts
 * UpdateState to the main thread, which shows one of them. Blinking runs a fade loop that
 * continues until a later status cancels _tokenSource.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class BtControllerStatusBall : ContentView
    {
        private readonly ActivityIndicator _activityIndicator;
        private readonly Grid _grid;
        private readonly Image _imageBlinkingOn;
        private readonly Image _imageConnected;
        private readonly Image _imageNotConnected;
        /// <summary>
        /// Non-null only while a blink loop is meant to run.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public BtControllerStatusBall()
        {
            _grid = new Grid
            {
                HeightRequest = 16,
                WidthRequest = 16
            };
            _imageConnected = new Image
            {
                Source = "connected.png",
                HeightRequest = 16,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };
            _imageNotConnected = new Image
            {
                Source = "notconnected.png",
                HeightRequest = 16,
                BackgroundColor = Color.Transparent
            };
            _imageBlinkingOn = new Image
            {
                Source = "blinkon.png",
                HeightRequest = 16,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };
            _activityIndicator = new ActivityIndicator
            {
                HeightRequest = 16,
                Color = Styles.ActivityIndicatorColor
            };

            // All four share cell (0,0); only their IsVisible flags tell them apart, and the
            // spinner, added last, sits on top.
            _grid.Children.Add(_imageConnected, 0, 0);
            _grid.Children.Add(_imageNotConnected, 0, 0);
            _grid.Children.Add(_imageBlinkingOn, 0, 0);
            _grid.Children.Add(_activityIndicator, 0, 0);

            Content = _grid;
        }

        public BtControllerStatus Status { get; set; }

        /// <summary>
        /// One-way with default Disconnected, and since setting the default triggers no callback,
        /// the constructor's layout stays until a real change.
        /// </summary>
        public static readonly BindableProperty BtControllerStatusProperty =
            BindableProperty.Create("BtControllerStatus", typeof(BtControllerStatus), typeof(BtControllerStatusBall),
                BtControllerStatus.Disconnected, BindingMode.OneWay, null,
                (bindable, value, newValue) => ((BtControllerStatusBall) bindable).UpdateState());

        public BtControllerStatus BtControllerStatus
        {
            get => (BtControllerStatus) GetValue(BtControllerStatusProperty);
            set => SetValue(BtControllerStatusProperty, value);
        }

        private void UpdateState()
        {
            // Posts the switch to the main thread because it changes visible elements and starts
            // an animation.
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
                    // Connecting, Disconnecting and Busy all hide both images and run the spinner.
                    case BtControllerStatus.Connecting:
                    case BtControllerStatus.Disconnecting:
                    case BtControllerStatus.Busy:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = true;
                        StopBlinking();
                        break;
                    // The images are hidden and Blink makes the overlay visible.
                    case BtControllerStatus.Blinking:
                        _imageConnected.IsVisible = false;
                        _imageNotConnected.IsVisible = false;
                        _activityIndicator.IsRunning = false;
                        StartBlinking();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        private void StartBlinking()
        {
            _tokenSource = new CancellationTokenSource();
            Blink(_tokenSource);
        }

        /// <summary>
        /// Nulls the field, then cancels the old source.
        /// </summary>
        private void StopBlinking()
        {
            if (_tokenSource != null)
            {
                var tokenSource = _tokenSource;
                _tokenSource = null;
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Example: opacity goes 1 to 0 in 500 ms, then back to 1 in 500 ms, repeating. The token
        /// is checked after each fade, so stopping waits for the current fade to finish.
        /// </summary>
        private async void Blink(CancellationTokenSource tokenSource)
        {
            _imageBlinkingOn.IsVisible = true;

            var on = true;
            while (!tokenSource.IsCancellationRequested)
            {
                await _imageBlinkingOn.FadeTo(on ? 0 : 1, 500).ConfigureAwait(true);
                on = !on;
            }

            // Hides the overlay unless a newer loop is running, and disposes its own source after
            // cancellation ends the loop.
            if (_tokenSource == null)
            {
                _imageBlinkingOn.IsVisible = false;
            }
            tokenSource.Dispose();
        }
    }
}
