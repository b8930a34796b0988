/*
 * Scans Data Matrix codes with the camera, pulls a token starting with "A" out of the decoded
 * text, searches for it through a REST call over WebClient, and opens the first result's gtin in
 * the system browser. The constructor sets up the decoder, and the first camera starts once the
 * cameras load. The detection handler detaches itself while a code is processed and reattaches on
 * each exit path, so detections are not handled again during a lookup. The view model only
 * supplies a localized page title.
 */
using Acr.UserDialogs;
using Camera.MAUI;
using Camera.MAUI.ZXing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.DataModel.Data;
using Syrovio.TFTBackend.RestService;
using System.Net;
using System.Text.RegularExpressions;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace Syrovio.T4TField.Maui.Pages.QrCodeScanner
{
    public partial class QrCodeScannerView : BaseView
    {
        IUserDialogs? _userDialogs;

        public QrCodeScannerView(IUserDialogs userDialogs, QrCodeScannerViewModel qrCodeScannerViewModel)
        {
            InitializeComponent();
            BindingContext = qrCodeScannerViewModel;
            _userDialogs = userDialogs;
            // Decoding is limited to Data Matrix, reads one code per frame, and has TryHarder
            // switched on.
            cameraView.BarCodeDecoder = new ZXingBarcodeDecoder();
            cameraView.BarCodeOptions = new BarcodeDecodeOptions
            {
                PossibleFormats = { BarcodeFormat.DATA_MATRIX },
                ReadMultipleCodes = false,
                TryHarder = true
            };
            
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the camera starts zoomed to factor 3, while other platforms keep their
                // default zoom.
                cameraView.ZoomFactor = 3;
            }
            cameraView.BarCodeDetectionFrameRate = 60;
            cameraView.BarCodeDetectionMaxThreads = 5;
            // Passes the options object built above to the decoder instance.
            cameraView.BarCodeDecoder.SetDecodeOptions(cameraView.BarCodeOptions);
        }

        private void cameraView_CamerasLoaded(object sender, EventArgs e)
        {
            // If no cameras are reported, nothing is started.
            if (cameraView.Cameras.Count > 0)
            {
                cameraView.Camera = cameraView.Cameras.First();


                var availableRes = cameraView.Camera.AvailableResolutions;

                // Stopping and then starting on the main thread restarts the preview at the
                // resolution the camera lists at index 0.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await cameraView.StopCameraAsync();
                    await cameraView.StartCameraAsync(availableRes[0]);
                });
            }
        }

        private void cameraView_BarcodeDetected(object sender, ZXingHelper.BarcodeEventArgs args)
        {
            // Detaching first keeps further detections from starting more lookups while this one
            // runs, and each branch below reattaches before it returns.
            cameraView.BarcodeDetected -= cameraView_BarcodeDetected;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                BarcodeResult barcode = args.Result[0];

                if (barcode == null)
                {
                    cameraView.BarcodeDetected += cameraView_BarcodeDetected;
                    return;
                }
                var result = barcode.Text;
                // Matches "A" followed by six letters or digits, and because the match ignores
                // case a lowercase "a" also counts. In "X-A12bC9Z-7" the match is "A12bC9Z".
                Regex reg = new Regex("A[a-zA-Z0-9]{6}", RegexOptions.IgnoreCase);
                Match m = reg.Match(result);
                string gtin = "";
                if (m.Success)
                {
                    // The outer catch covers the download and JSON parsing and asks the user to go
                    // online. The inner catch covers picking the first result and opening the
                    // browser.
                    try
                    {
                        using (WebClient wc = new())
                        {
                            var uri = T4TUrls.CombineUrl(T4TUrls.DDStoreApiUrl,
                                "ddinfos?offset=-1&limit=20" + $"&search={m.ToString()}" + "&scope=cloud");


                            var list = JsonConvert.DeserializeObject<List<DDInfoData>>(wc.DownloadString(uri));
                            try
                            {
                                if (list != null)
                                {
                                    // An empty list throws here, which lands in the inner catch
                                    // and shows the reading error.
                                    gtin = list[0].gtin;
                                }
                                var url = new Uri("https://www.catalog.example/ds/ecat/com/en/" + gtin);
                                await Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                            }
                            catch (Exception exc)
                            {
                                Logger.TaggedTrace("Mobile Barcode Reader", "Mobile Barcode Reader Error:" + exc.Message);
                                await _userDialogs.AlertAsync("Error during code reading");
                                cameraView.BarcodeDetected += cameraView_BarcodeDetected;
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await _userDialogs.AlertAsync("Connect to Internet to scan the code");
                        Logger.TaggedError("Error during matching:", ex.Message);
                        cameraView.BarcodeDetected += cameraView_BarcodeDetected;
                        return;
                    }
                    
                }
                // Reached when no token matched or the page opened, and in the no-match case no
                // alert is shown.
                cameraView.BarcodeDetected += cameraView_BarcodeDetected;
            });
        }
    }

    public class QrCodeScannerViewModel : ConnectionBaseViewModel
    {
        public QrCodeScannerViewModel(
            Microsoft.Maui.Storage.IPreferences settings,
            Contracts.IInfoUtils infoUtils
            , LocalizationResourceManager.Maui.ILocalizationResourceManager resourceManager
            )
            : base(settings, infoUtils, resourceManager)
        {
            // The lambda supplies the title text and falls back to an empty string when the
            // resource lookup returns null.
            Title = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.F_GetQR ?? "");
        }

        /// <summary>
        /// Adds nothing beyond the base start-up.
        /// </summary>
        public override void Start()
        {
            base.Start();
        }
    }
}
