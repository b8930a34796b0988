/*
 * Camera page that scans a single Data Matrix code and hands its text to the rest of the app. The
 * constructor configures the ZXing decoder and the detection settings. When the cameras load, the
 * first one is selected and restarted at its first listed resolution. On the first detection, the
 * handler unsubscribes itself, trims the text to at most 60 characters, broadcasts it as a
 * QrCodeScannedMessage through the default WeakReferenceMessenger and closes the page.
 */
using Acr.UserDialogs;
using Camera.MAUI;
using CommunityToolkit.Mvvm.Messaging;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Messaging.Events;

namespace Syrovio.T4TField.Maui.Pages.LuminaireInfoQrScanner;

public partial class LuminaireInforQrScannerView : BaseView
{
    private IUserDialogs _userDialogs;
    private INavigationService _navigationService;
    private IServiceProvider _serviceProvider;

    public LuminaireInforQrScannerView(IUserDialogs userDialogs, IServiceProvider serviceProvider, INavigationService navigationService, LuminaireInfoQrScannerViewModel luminaireInfoQrScannerViewModel)
    {
        InitializeComponent();
        BindingContext = luminaireInfoQrScannerViewModel;
        _userDialogs = userDialogs;
        _navigationService = navigationService;
        _serviceProvider = serviceProvider;

        cameraView.BarCodeDecoder = new Camera.MAUI.ZXing.ZXingBarcodeDecoder();

        cameraView.BarCodeOptions = new BarcodeDecodeOptions()
        {
            PossibleFormats = { BarcodeFormat.DATA_MATRIX },
            ReadMultipleCodes = false,
            TryHarder = true
        };

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            cameraView.ZoomFactor = 3;
        }

        cameraView.BarCodeDetectionFrameRate = 60;
        cameraView.BarCodeDetectionMaxThreads = 5;

        // The options are passed to the decoder explicitly after being assigned to the view.
        cameraView.BarCodeDecoder.SetDecodeOptions(cameraView.BarCodeOptions);
    }

    void cameraView_CamerasLoaded(object sender, EventArgs e)
    {
        if (cameraView.Cameras.Any())
        {
            cameraView.Camera = cameraView.Cameras.First();

            var availableRes = cameraView.Camera.AvailableResolutions;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await cameraView.StopCameraAsync();
                await cameraView.StartCameraAsync(availableRes[0]);
            });
        }
    }

    void cameraView_BarcodeDetected(object sender, Camera.MAUI.ZXingHelper.BarcodeEventArgs args)
    {
        // Unsubscribing first means later detections are ignored while the page is closing.
        cameraView.BarcodeDetected -= cameraView_BarcodeDetected;

        string scannedText = string.Empty;

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            if (args.Result[0] is not null)
            {
                // Longer text is cut to its first 60 characters, so a 75-character payload sends
                // characters 0 to 59.
                if (args.Result[0]?.Text.Length > 60)
                {
                    scannedText = args.Result[0]?.Text.Substring(0, 60);
                }
                else
                {
                    scannedText = args.Result[0]?.Text;
                }

                WeakReferenceMessenger.Default.Send(new QrCodeScannedMessage(scannedText));
            }

            // The page closes even when the first result is null and no message was sent.
            await _navigationService.ClosePageAsync();
        });
    }
}
