/*
 * Shows a 16-unit status icon chosen from the bound BleControllerStatus. Four children are stacked
 * in one grid cell, and the status-changed callback picks which of them is visible, on the main
 * thread. The Blinking state starts an async fade loop, and every other state stops it through the
 * shared _tokenSource. Until the status first changes, both the connected and not-connected images
 * show and the spinner is idle.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class BleControllerStatusBall : ContentView
    {
        private readonly ActivityIndicator _activityIndicator;
        private readonly Grid _grid;
        private readonly Image _imageBlinkingOn;
        private readonly Image _imageConnected;
        private readonly Image _imageNotConnected;
        /// <summary>
        /// Holds the running blink loop's source, or null when no loop runs.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public BleControllerStatusBall()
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

            // Every child goes into row 0, column 0, so they overlap; later children draw on top,
            // and IsVisible decides what is seen.
            _grid.Children.Add(_imageConnected, 0, 0);
            _grid.Children.Add(_imageNotConnected, 0, 0);
            _grid.Children.Add(_imageBlinkingOn, 0, 0);
            _grid.Children.Add(_activityIndicator, 0, 0);

            Content = _grid;
        }

        public BleControllerStatus Status { get; set; }

        /// <summary>
        /// Defaults to Disconnected; the callback fires only when the stored value actually
        /// changes.
        /// </summary>
        public static readonly BindableProperty BleControllerStatusProperty =
            BindableProperty.Create("BleControllerStatus", typeof(BleControllerStatus), typeof(BleControllerStatusBall),
                BleControllerStatus.Disconnected, BindingMode.OneWay, null,
                (bindable, value, newValue) => ((BleControllerStatusBall) bindable).UpdateState());

        public BleControllerStatus BleControllerStatus
        {
            get => (BleControllerStatus) GetValue(BleControllerStatusProperty);
            set => SetValue(BleControllerStatusProperty, value);
        }

        private void UpdateState()
        {
            // All visibility, spinner and animation changes happen inside this posted action, so
            // they run on the main thread whatever thread set the status.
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
                    // These three states show only the spinner.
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
                    // An unlisted status throws here, inside the posted action, not in the setter.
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

        private void StopBlinking()
        {
            if (_tokenSource != null)
            {
                // Clears the field before cancelling, so a later StartBlinking starts from null;
                // disposal is left to the loop.
                var tokenSource = _tokenSource;
                _tokenSource = null;
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Alternates fades to opacity 0 and 1, 500 ms each, so one off-on cycle takes a second.
        /// Cancellation is checked only between fades, so the overlay can linger up to 500 ms after
        /// a stop.
        /// </summary>
        private async void Blink(CancellationTokenSource tokenSource)
        {
            _imageBlinkingOn.IsVisible = true;

            var on = true;
            while (!tokenSource.IsCancellationRequested)
            {
                // ConfigureAwait(true) resumes on the captured context, so the code after the loop
                // runs where the loop started.
                await _imageBlinkingOn.FadeTo(on ? 0 : 1, 500).ConfigureAwait(true);
                on = !on;
            }

            // A newer loop may already own the overlay; hide it only when no loop is running.
            if (_tokenSource == null)
                _imageBlinkingOn.IsVisible = false;
            // StopBlinking only cancels, so the loop disposes the source it was given once it
            // ends.
            tokenSource.Dispose();
        }
    }
}
