/*
 * Copies an ECG device's NFC settings from one device and pastes them onto another. Both buttons
 * first check the adapter, then open the programming popup either directly or through the
 * positioning guide, which gets the popup opener as its follow-up action. The popup later calls
 * back into CopyDevice or PasteDevice with a programming service and a cancellation token. The
 * three source tag fields are the shared state: CopyDevice fills the one matching the read
 * device's tag type, and PasteDevice requires the one matching the target's type and hands all
 * three to the service.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using LocalizationResourceManager.Maui;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.IO;
using System.Text.RegularExpressions;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Enum;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Pages.ProgrammingInterface;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.RestService.Contracts;
using Microsoft.Maui.ApplicationModel;

namespace Syrovio.T4TField.Maui.Pages.CopyPasteConfiguration;

public class CopyPasteConfigurationViewModel : ConnectionBaseViewModel
{
    /// <summary>
    /// Each field keeps the last tag copied for its NFC type. A copy of one type leaves the other
    /// fields as they were, so several can be set at once, and all of them are passed to
    /// PasteFamilyDevice.
    /// </summary>
    private Nfc1Tag _sourceNFC1Tag;
    private Nfc2Tag _sourceTag;
    private Nfc3Tag _sourceNFC3Tag;
    
    private readonly ISelectConfigurationUiService _selectConfigurationUiService;
    
    private readonly INavigationService _navigationService;
    
    public IRestService _restService;
    
    private readonly IPopupService _popupService;

    private string luminairename;
    private ImageSource ecgImageSource;
    private string gtinNaed;
    private string basicCode;
    /// <summary>
    /// Backs IsReadyToBeWritten. It starts false in InitCopyAndPastePage and becomes true after a
    /// successful copy or when configuration data is shown.
    /// </summary>
    private bool _isReadyToBeWritten;

    private IUserDialogs _userDialogs;

    public CopyPasteConfigurationViewModel(
        ISelectConfigurationUiService selectConfigurationUiService,
        IUserDialogs dialog, IPreferences settings,
        IRestService restService,
        IPopupService popupService,
        INavigationService navigationService, IInfoUtils infoUtils,
        ILocalizationResourceManager resourceManager)
        : base(settings, infoUtils, resourceManager)
    {
        _userDialogs = dialog;

        Title = new LocalizedString(() => AppResources.F_NavigationCopyPaste ?? "");

        // Both init methods only set display properties and create commands, so they can run
        // before the service fields below are assigned. That holds only while they don't touch
        // those fields.
        InitCopyAndPastePage();
        InitCommands();

        _selectConfigurationUiService = selectConfigurationUiService;
        _restService = restService;
        _popupService = popupService;
        _navigationService = navigationService;
    }

    /// <summary>
    /// Fills the device card from a configuration. A null configuration leaves the previous display
    /// untouched but still marks the page as ready to write.
    /// </summary>
    private void ShowConfigurationData(IConfiguration configuration)
    {
        if (configuration != null)
        {
            if (configuration.ThePicture != null && configuration.ThePicture.Length > 0)
            {
                // FromStream takes a factory, so every image load gets a fresh MemoryStream over
                // the same picture bytes.
                ECGImageSource = ImageSource.FromStream(() => new MemoryStream(configuration.ThePicture));
            }
            else
            {
                ECGImageSource = "ecg_default.png";
            }
            Luminairename = configuration.LuminaireName;
            // Prefixes the localized label. For example, with a label "GTIN" and Gtin "4012345",
            // the text is "GTIN: 4012345"; OnProductPageCommand later parses this text back.
            GtinNaed = AppResources.F_GTIN + ": " + configuration.Gtin;
            BasicCode = AppResources.F_BasicCode + ": " + configuration.BasicCode;
        }

        IsReadyToBeWritten = true;
    }

    private void InitCommands()
    {
        ReadCommand = new AsyncRelayCommand(OnReadButtonCommandAsync);
        WriteCommand = new AsyncRelayCommand(OnWriteButtonCommandAsync);
        ProductPageCommand = new Command(OnProductPageCommand);
    }

    /// <summary>
    /// Placeholder state shown before anything has been copied: selection image, prompt text, empty
    /// codes and writing disabled.
    /// </summary>
    private void InitCopyAndPastePage()
    {
        ECGImageSource = "copy_paste_select_ecg";
        Luminairename = AppResources.F_CopyECGDevice;
        GtinNaed = string.Empty;
        BasicCode = string.Empty;
        IsReadyToBeWritten = false;
    }

    public string Luminairename { get => luminairename; set { luminairename = value; OnPropertyChanged(nameof(Luminairename)); } }

    public ImageSource ECGImageSource { get => ecgImageSource; set { ecgImageSource = value; OnPropertyChanged(nameof(ECGImageSource)); } }

    public string GtinNaed { get => gtinNaed; set { gtinNaed = value; OnPropertyChanged(nameof(GtinNaed)); } }

    public string BasicCode { get => basicCode; set { basicCode = value; OnPropertyChanged(nameof(BasicCode)); } }

    public bool IsReadyToBeWritten
    {
        get => _isReadyToBeWritten;
        set
        {
            _isReadyToBeWritten = value;
            OnPropertyChanged(nameof(IsReadyToBeWritten));
        }
    }


    public ICommand ReadCommand { get; set; }
    public ICommand WriteCommand { get; set; }
    public ICommand ProductPageCommand { get; set; }

    private void OnProductPageCommand()
    {
        // The pattern finds the first digit from 1 to 9 followed by one or more word characters.
        // With "GTIN: 04012345" the leading zero is skipped and the match is "4012345".
        var regex = new Regex(@"([1-9])\w+", RegexOptions.IgnoreCase);
        Match match = regex.Match(GtinNaed);

        // Launcher is called on the main thread, so the call is marshalled there when the command
        // runs on another thread.
        if (MainThread.IsMainThread)
        {
            openOnMainThread(match);
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(() => { openOnMainThread(match); });
        }
    }

    private void openOnMainThread(Match match)
    {
        // Concatenating a Match inserts its Value. If nothing matched, that is an empty string and
        // the URL ends at the base path.
        string productUrl = "https://products.example/ds/ecat/com/en/" + match;
        Launcher.OpenAsync(new System.Uri(productUrl));
    }


    #region Copy & Paste Button Click

    /// <summary>
    /// Copy device button tapped.
    /// </summary>
    private async Task OnReadButtonCommandAsync()
    {
        // With the adapter unavailable, only an alert is shown and no popup or guide opens.
        if (CheckIfAdapterIsReady())
           {
                // Once the guide has been shown, the reading popup opens directly. Otherwise the
                // guide page opens with CopyDevicePopup as its Action, so the guide can continue
                // into the reading popup.
                if (Preferences.Get("IsPositioningGuidePopupShown", false))
                {
                    await CopyDevicePopup();
                }
                else
                {
                    var bTGuidePopupParameter = new BTGuidePopupParameter(true);
                    bTGuidePopupParameter.Action = CopyDevicePopup;
                    await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView), bTGuidePopupParameter, true);
                }
            }
        else
        {
             await this._userDialogs.AlertAsync(new AlertConfig
             {
                 Message = GetAdapterDisabledMessage()
             });
        }
    }

    private async Task CopyDevicePopup()
    {
        // The popup runs CopyDevice as its programming action in read mode; the title and type
        // only affect how the popup presents itself.
        var programmingParameter = new ProgrammingParameter(true);
        programmingParameter.ProgrammingAction = this.CopyDevice;
        programmingParameter.Title = new LocalizedString(() => AppResources.F_ProgrammingViewReadingPopupTitle);
        programmingParameter.ProgrammingType = ProgrammingType.Read;

        await _navigationService.ShowPopupAsync(typeof(ProgrammingView), programmingParameter);
    }



    /// <summary>
    /// Paste device button tapped.
    /// </summary>
    private async Task OnWriteButtonCommandAsync()
    {
        if (CheckIfAdapterIsReady())
        {
            await ShowPositionGuidePopup();
        }
        else
        {
            await this._userDialogs.AlertAsync(new AlertConfig
            {
                Message = GetAdapterDisabledMessage()
            });
        }
    }

    /// <summary>
    /// Same guide-or-popup choice as the read path, but it continues into the writing popup.
    /// </summary>
    private async Task ShowPositionGuidePopup()
    {
        if (Preferences.Get("IsPositioningGuidePopupShown", false))
        {
            await PasteDevicePopup();
        }
        else
        {
            var bTGuidePopupParameter = new BTGuidePopupParameter(true);
            bTGuidePopupParameter.Action = PasteDevicePopup;
            await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView), bTGuidePopupParameter, true);
       
        }
    }

    private async Task PasteDevicePopup()
    {
        // Registers PasteDevice as the callback, so the popup decides when writing happens and
        // supplies the service and token.
        var programmingParameter = new ProgrammingParameter(true);
        programmingParameter.ProgrammingAction = this.PasteDevice;
        programmingParameter.Title = new LocalizedString(() => AppResources.F_ProgrammingViewWritingPopupTitle);
        programmingParameter.ProgrammingType = ProgrammingType.Write;

        await _navigationService.ShowPopupAsync(typeof(ProgrammingView), programmingParameter);
    }

    #endregion
    #region Called by programming interface

    /// <summary>
    /// Reads the settings of an ECG device and keeps them as the source for pasting.
    /// This method is called by the ProgrammingView.
    /// </summary>
    private async Task<bool> CopyDevice(BaseViewModel vm, IProgrammingService programmingService, CancellationToken cancellationToken)
    {
        Logger.Trace("CopyDevice started.");
        try
        {
            // Checks cancellation before any device access, so a popup closed early never starts a
            // read.
            cancellationToken.ThrowIfCancellationRequested();

            // The selector read from the device carries the GTIN and firmware version, which are
            // used for the configuration lookup and the error text.
            var ecgSelector = programmingService.ReadDevice(cancellationToken, true);
            var configuration = await _selectConfigurationUiService.SelectConfiguration(this, ecgSelector, true);
            // Without a matching configuration, the copy stops with an error that names the GTIN
            // and firmware plus a message code for the popup to report.
            if (configuration == null)
            {
                throw new DeviceNotSupportedException(
                    AppResources.ErrorDeviceNotSupported + "\n" +
                    $"GTIN: {ecgSelector.Gtin} " +
                    string.Format("FW: {0}", ecgSelector.FWVersion) + "\n\n" +
                    AppResources.DeviceNotInDDFile,
                    (int)T4TField.Maui.Messaging.MessageCode.ERR_DEVICE_NOT_INSIDE_DD_FILE);
            }

            // Stays false unless the case for the detected tag type produced a non-null tag;
            // unknown types fall to default and store nothing.
            bool result = false;

            // copy based on tag type
            switch (programmingService.GetNfcTagType())
            {
                case NfcTagType.NFC1:
                    _sourceNFC1Tag = programmingService.CopyNFC1Device();
                    DeviceDescriptionFileLoader deviceDescriptionFileLoader =
                        new DeviceDescriptionFileLoader();
                    if (_sourceNFC1Tag != null)
                    {
                        // For NFC1 tags, an Osrtur stream is generated from the copied tag, with
                        // both extra arguments null, and attached to the tag before it is kept.
                        _sourceNFC1Tag.OsrturStream = deviceDescriptionFileLoader.GenerateOsrturFromTag(_sourceNFC1Tag, null, null);
                    }
                    result = _sourceNFC1Tag != null;
                    break;
                case NfcTagType.NFC2:
                    _sourceTag = programmingService.CopyDevice();
                    result = _sourceTag != null;
                    break;
                case NfcTagType.NFC3:
                    _sourceNFC3Tag = programmingService.CopyNFC3Device();
                    result = _sourceNFC3Tag != null;
                    break;
                default:
                    result = false;
                    break;
            }

            // show and upload 
            if (result)
            {
                // Writing is enabled as soon as a tag is stored. A cancellation on the next lines
                // still leaves the stored tag and this flag in place.
                IsReadyToBeWritten = true;
                cancellationToken.ThrowIfCancellationRequested();
                // The configuration is looked up again after the copy, with cancellation checked
                // before and after, so a cancel here skips display, upload and the reset event.
                configuration = await _selectConfigurationUiService.SelectConfiguration(this, ecgSelector, true);
                cancellationToken.ThrowIfCancellationRequested();
                
                ShowConfigurationData(configuration);
                // The upload runs through Task.Factory.StartNew with "copy&paste" as the source
                // label, off the calling thread.
                await Task.Factory.StartNew(() => _restService.UploadProgrammingData(configuration, null, "copy&paste"));
                
                // Broadcasts a configuration reset with this view model as sender after the copied
                // data is shown.
                WeakReferenceMessenger.Default.Send(new ConfigurationResetEvent(this, true));
                Logger.Trace("CopyDevice success.");
                
                return true;
            }
            else
            {
                Logger.Error("CopyDevice failed");
            }
        }
        catch (OperationCanceledException e)
        {
            throw;
        }
        catch (DeviceNotSupportedException e)
        {
            throw;
        }

        // Reached only when the tag copy yielded nothing. Exceptions leave the method instead of
        // returning false.
        return false;
    }

    /// <summary>
    /// Writes the copied settings to the connected device.
    /// If the programming was successful return value is true else false.
    /// This method is called by the ProgrammingView.
    /// </summary>
    private async Task<bool> PasteDevice(BaseViewModel vm, IProgrammingService programmingService, CancellationToken cancellationTokens)
    {
        Logger.Trace("PasteDevice started.");

        try
        {
            // Only the source field for the target's tag type is required. Any other tag type
            // skips this check and goes straight to PasteFamilyDevice.
            switch (programmingService.GetNfcTagType())
            {
                case NfcTagType.NFC1:
                    if (_sourceNFC1Tag == null)
                    {
                        Logger.Error("PasteDevice no source tag");
                        throw new OperationFailedException("CopyAndPasteViewModel.PasteDevice: no source tag", 
                            (int)T4TField.Maui.Messaging.MessageCode.ERR_NO_SOURCE_TAG);
                    }

                    break;
                case NfcTagType.NFC2:
                    if (_sourceTag == null)
                    {
                        Logger.Error("PasteDevice no source tag");
                        throw new OperationFailedException("CopyAndPasteViewModel.PasteDevice: no source tag",
                            (int)T4TField.Maui.Messaging.MessageCode.ERR_NO_SOURCE_TAG);
                    }

                    break;
                case NfcTagType.NFC3:
                    if (_sourceNFC3Tag == null)
                    {
                        Logger.Error("PasteDevice no source tag");
                        throw new OperationFailedException("CopyAndPasteViewModel.PasteDevice: no source tag",
                            (int)T4TField.Maui.Messaging.MessageCode.ERR_NO_SOURCE_TAG);
                    }

                    break;
            }

            // All three source tags go to the service together with localized texts for waiting
            // and for two error cases. A false result means the copied data does not fit the
            // target and becomes an incompatible-devices error.
            if (!programmingService.PasteFamilyDevice(_sourceNFC1Tag, _sourceTag, _sourceNFC3Tag, 
                    AppResources.F_WaitingCloudResponse, AppResources.F_Error_OsrtupFromOsrtur,
                    AppResources.F_Error_FamilyProgramming))
            {
                Logger.Error("PasteDevice incompatible devices");
                
                throw new OperationFailedException("CopyAndPasteViewModel.PasteDevice: incompatible devices",
                    (int)T4TField.Maui.Messaging.MessageCode.ERR_INCOMPATIBLE_DEVICES);
            }
            
            Logger.Trace("PasteDevice success.");
            // Task.FromResult completes immediately, so awaiting it just returns true.
            return await Task.FromResult(true);
        }
        catch (OperationCanceledException e)
        {
            throw;
        }
        catch (OperationFailedException e)
        {
            Logger.Exception("CopyAndPasteViewModel.PasteDevice", e);
            throw;
        }
        catch (Exception e)
        {
            Logger.Exception("PasteDevice", e);
        }

        Logger.Trace("PasteDevice failed.");
        return await Task.FromResult(false);
    }

    #endregion
}
