/*
 * A view model that shows a luminaire's GTIN, identification number, content format and a free
 * additional-information text, all read from an ILuminaireInfoFeature when it is built. The GTIN
 * and identification number are compared with the default values in the configuration service, and
 * a value still equal to its default is shown as the not-available text. The additional text can
 * later be replaced by a value from the QR scanner page, which arrives as a messenger message, or
 * by the device's GPS position. Each property setter calls OnAllPropertiesChanged.
 */
namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Acr.UserDialogs;

using Camera.MAUI;

using CommunityToolkit.Mvvm.Messaging;

using LocalizationResourceManager.Maui;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;

using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages.LuminaireInfoQrScanner;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;

public class LuminaireInfoViewModel : BaseFeatureViewModel
{
    public ILuminaireInfoFeature LuminaireInfoFeature { get; }

    public IUserDialogs _userDialogs { get; }

    public INavigationService _navigationService { get; }
    public IConfigurationService _configurationService { get; }

    private CameraView cameraView { get; set; }

    public LuminaireInfoViewModel(ILuminaireInfoFeature luminaireInfoFeature, INavigationService navigationService, IKeyService keyService, IUserDialogs userDialogs, IConfigurationService configurationService)
        : base(keyService)
    {
        // The title is passed as a delegate so LocalizedString can read the resource again when it
        // needs to; a null resource gives an empty title.
        this.Title = new LocalizedString(() => Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfo ?? string.Empty);

        this._userDialogs = userDialogs;
        this._navigationService = navigationService;
        this._configurationService = configurationService;

        IFeature feature = luminaireInfoFeature;
        this.Lock = feature.Info.Lock;
        IsEnabled = feature.Info.IsEnabled;

        // This is worked out once, in the constructor, and has no setter, so later lock or enable
        // changes on the feature are not reflected here.
        EnableFeature = this.Lock != ProtectionLock.Master && this.IsEnabled;

        this.LuminaireInfoFeature = luminaireInfoFeature;

        var actualGtin = this.LuminaireInfoFeature.OEMGTIN._numberProgrammingValue.ToString();
        // The identification value is cast to ulong before it is formatted, so it becomes a plain
        // decimal number string.
        var actualIdentificationNo = ((ulong)this.LuminaireInfoFeature.OEMIdentification).ToString();
        // This assumes the configuration holds a property with this exact name: with no match,
        // FirstOrDefault gives null and reading IntDefaultValue throws.
        var expectedGtin = this._configurationService.GetConfigurationProperties()
                                                     .ToList()
                                                     .FirstOrDefault(p => p.PropertyName == "Bank1:OEMGTIN")
                                                     .IntDefaultValue.ToString();
        var expectedIdentificationNo = this._configurationService.GetConfigurationProperties()
                                                                 .ToList()
                                                                 .FirstOrDefault(p => p.PropertyName == "Bank1:OEMIdentification")
                                                                 .IntDefaultValue.ToString();

        // The backing fields are set directly, so no change notice is raised during construction.
        // If the device value equals the configured default, the not-available text is shown
        // instead; for example, a configured default of 0 and a reported GTIN of 0 shows not
        // available.
        this.gtin = actualGtin != expectedGtin ? actualGtin : Syrovio.T4TField.Maui.Resources.AppResources.F_NotAvailable;
        this.identificationNumber = actualIdentificationNo != expectedIdentificationNo ? actualIdentificationNo : Syrovio.T4TField.Maui.Resources.AppResources.F_NotAvailable;
        this.contentFormatVersion = this.RetrieveContentFormatID();
        this.additionalLuminaireInformation = this.LuminaireInfoFeature.ExtractAdditionalLumInfoFromContentProperty();

        this.SetQRCommand = new Command(this.OnSetQRCommand);
        this.SetLocationCommand = new Command(this.OnSetLocationCommand);
        // The handler overwrites any text already present with the scanned value, through the
        // property setter so that the view is notified.
        WeakReferenceMessenger.Default.Register<QrCodeScannedMessage>(this, (recipient, message) =>
        {
            this.AdditionalLuminaireInformation = message.Value;
        });
    }

    public bool EnableFeature { get; }

    public ICommand SetQRCommand { get; set; }
    public ICommand SetLocationCommand { get; set; }

    /// <summary>
    /// This is async void because Command takes a plain Action.
    /// </summary>
    private async void OnSetQRCommand()
    {
        await this._navigationService.NavigateToPageAsync(typeof(LuminaireInforQrScannerView));
    }
    private async void OnSetLocationCommand()
    {
        try
        {
            // The request asks for medium accuracy and waits at most one second.
            Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(1)));
            if (location != null)
            {
                // Invariant culture keeps '.' as the decimal sign in every locale. For example,
                // 48.13743 and 11.57549 become "48.137 11.575".
                var latitude = location.Latitude.ToString("0.000", CultureInfo.InvariantCulture);
                var longitude = location.Longitude.ToString("0.000", CultureInfo.InvariantCulture);
                string GPSLocation = latitude + " " + longitude;
                this.AdditionalLuminaireInformation = GPSLocation;
            }
            else
            {
                // The alert is started on a separate task and is not awaited, so the command
                // finishes without waiting for the user to close it.
                Task.Run(async () => await this._userDialogs.AlertAsync(Syrovio.T4TField.Maui.Resources.AppResources.F_NoGPSLocation)).GetAwaiter();
            }
        }
        catch (Exception ex)
        {
            // Any exception from the location request shows the same alert as a null location, and
            // its message is written to the trace log.
            Task.Run(async () => await this._userDialogs.AlertAsync(Syrovio.T4TField.Maui.Resources.AppResources.F_NoGPSLocation)).GetAwaiter();
            Logger.TaggedTrace("LuminaireInfoViewModel.OnSetLocationCommand", "Exception: " + ex.Message);
        }
    }

    private string contentFormatVersion = string.Empty;
    public string ContentFormatVersion
    {
        get => this.contentFormatVersion;
        set
        {
            this.contentFormatVersion = value;
            this.OnAllPropertiesChanged();
        }
    }

    private string gtin = string.Empty;
    public string Gtin
    {
        get => this.gtin;
        set
        {
            this.gtin = value;
            this.OnAllPropertiesChanged();
        }
    }

    private string identificationNumber = string.Empty;
    public string IdentificationNumber
    {
        get => this.identificationNumber;
        set
        {
            this.identificationNumber = value;
            this.OnAllPropertiesChanged();
        }
    }

    private string additionalLuminaireInformation = string.Empty;
    public string AdditionalLuminaireInformation
    {
        get => this.additionalLuminaireInformation;
        set
        {
            this.additionalLuminaireInformation = value;
            this.OnAllPropertiesChanged();
        }
    }

    /// <summary>
    /// The version is mapped to a resource text. Value 1 and any value other than 0, 2, 3, 4 or 5
    /// fall through to the "none" text.
    /// </summary>
    public string RetrieveContentFormatID()
    {
        switch (this.LuminaireInfoFeature.ContentFormatVersion)
        {
            case 0:
                return Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfoType0;

            case 2:
                return Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfoType2;

            case 3:
                return Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfoType3;

            case 4:
                return Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfoType4;

            case 5:
                return Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfoType5;

            default:
                return Syrovio.T4TField.Maui.Resources.AppResources.F_LuminaireInfoNone;
        }
    }
}
