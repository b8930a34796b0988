// Stand-in for Camera.MAUI (CameraView). No camera here: the one camera reads its frames from the image file
// that FrameFile names; each new content of the file is decoded once for barcodes.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Camera.MAUI
{
    /// <summary>A camera preview that reports the barcodes it sees.</summary>
    public class CameraView : View
    {
        public static readonly BindableProperty BarCodeDetectionEnabledProperty = BindableProperty.Create(nameof(BarCodeDetectionEnabled), typeof(bool), typeof(CameraView), false);

        private CancellationTokenSource running;

        public CameraView()
        {
            if (!string.IsNullOrEmpty(FrameFile))
            {
                this.Cameras.Add(new CameraInfo { AvailableResolutions = { new Size(640, 480) } });
            }
        }

        /// <summary>The image file the camera's frames come from (the host sets it from its settings); none, no camera.</summary>
        public static string FrameFile { get; set; }

        /// <summary>Raised once the cameras are known (after the view has joined a page).</summary>
        public event EventHandler CamerasLoaded;

        /// <summary>Raised with the barcodes found in a frame.</summary>
        public event EventHandler<ZXingHelper.BarcodeEventArgs> BarcodeDetected;

        public bool BarCodeDetectionEnabled
        {
            get => (bool)this.GetValue(BarCodeDetectionEnabledProperty);
            set => this.SetValue(BarCodeDetectionEnabledProperty, value);
        }

        public IBarcodeDecoder BarCodeDecoder { get; set; }

        public BarcodeDecodeOptions BarCodeOptions { get; set; }

        public float ZoomFactor { get; set; } = 1f;

        public int BarCodeDetectionFrameRate { get; set; } = 10;

        public int BarCodeDetectionMaxThreads { get; set; } = 1;

        public ObservableCollection<CameraInfo> Cameras { get; } = new ObservableCollection<CameraInfo>();

        public CameraInfo Camera { get; set; }

        /// <summary>Starts reading frames from the camera.</summary>
        public Task StartCameraAsync(Size resolution)
        {
            if (this.Camera == null)
            {
                return Task.CompletedTask;
            }

            this.running = new CancellationTokenSource();
            var token = this.running.Token;
            _ = Task.Run(() => this.ReadFramesAsync(token));
            return Task.CompletedTask;
        }

        /// <summary>Stops reading frames.</summary>
        public Task StopCameraAsync()
        {
            this.running?.Cancel();
            this.running = null;
            return Task.CompletedTask;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (this.Parent == null)
            {
                _ = this.StopCameraAsync();
            }
            else
            {
                // The cameras are told once the view is built, from the UI queue, as the platform does.
                var dispatcher = this.Dispatcher;
                _ = Task.Run(() =>
                {
                    if (dispatcher == null || !dispatcher.Dispatch(() => this.CamerasLoaded?.Invoke(this, EventArgs.Empty)))
                    {
                        this.CamerasLoaded?.Invoke(this, EventArgs.Empty);
                    }
                });
            }
        }

        private async Task ReadFramesAsync(CancellationToken token)
        {
            DateTime lastFrame = DateTime.MinValue;
            while (!token.IsCancellationRequested)
            {
                var file = FrameFile;
                if (File.Exists(file) && File.GetLastWriteTimeUtc(file) != lastFrame)
                {
                    lastFrame = File.GetLastWriteTimeUtc(file);
                    var results = this.BarCodeDetectionEnabled ? this.BarCodeDecoder?.Decode(File.ReadAllBytes(file)) : null;
                    if (results != null && results.Length > 0)
                    {
                        this.BarcodeDetected?.Invoke(this, new ZXingHelper.BarcodeEventArgs { Result = results });
                    }
                }

                await Task.Delay(1000 / Math.Max(1, Math.Min(this.BarCodeDetectionFrameRate, 5)), CancellationToken.None);
            }
        }
    }
}
