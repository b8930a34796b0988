/*
 * Drives the basic-mode home screen. At construction it builds five feature buttons from the
 * feature list of the resolved IFeatureManager, plus three plain image buttons for copy-paste,
 * report and protection, each bound to a command that navigates to its page. The five feature
 * buttons are also collected in FeatureButtonList, which is handed to the features carousel
 * together with the FeatureType of the tapped button. Removing the selected ECG clears
 * availability and locks on all five, while feature-list updates and resume only re-raise change
 * notifications on the buttons. The tuning command may first ask the user to confirm a switch from
 * fixed current to PWM before navigating.
 */
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Controls;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Pages.Features;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.DataModel.Feature;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Maui.Pages.Protection;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.T4TField.Maui.Pages.CopyPasteConfiguration;
using Syrovio.T4TField.Maui.Pages.ReportPage;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Syrovio.T4TField.Maui.Pages.BasicHome;

public partial class BasicHomeViewModel : HomeViewModel
{
    #region Properties

    /// <summary>
    /// The toolkit generates a public property for each of these fields (TuningBtn and so on, with
    /// the first letter upper-cased) whose setter raises PropertyChanged, so assigning the buttons
    /// through those properties in InitialiseBasicModeGui notifies bindings.
    /// </summary>
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.FeatureInfoButton tuningBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.FeatureInfoButton powerOnDelayBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.FeatureInfoButton dimmingBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.FeatureInfoButton constantLumenBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.FeatureInfoButton luminaireInfoBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.ImageButton copyConfigurationBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.ImageButton reportBtn;
    [ObservableProperty]
    public Syrovio.T4TField.Maui.Controls.ImageButton oEMkeyBtn;
    [ObservableProperty]
    public string automationTestIDLabel = string.Empty;
    /// <summary>
    /// Falls back to an empty string when the resource lookup returns null.
    /// </summary>
    public LocalizedString BMMenuChooseAction { get; } = new LocalizedString(() => AppResources.F_BMMenuChooseAction ?? "");

    /// <summary>
    /// Holds the five feature buttons in the order Dimming, PowerOnDelay, Tuning, ConstantLumen,
    /// LuminaireInfo; the setter is private and the list is filled once during construction.
    /// </summary>
    public ObservableCollection<FeatureInfoButton> FeatureButtonList
    {
        get;
        private set;
    } = new ObservableCollection<FeatureInfoButton>();

    #endregion

    #region Constructor

    /// <summary>
    /// The GUI is built only after the base constructor has run, because the button label lambdas
    /// read _resourceManager when evaluated and the build ends by calling the overridden
    /// OnRemoveSelectedECGCommand, which calls into base.
    /// </summary>
    public BasicHomeViewModel(IConfigurationService configurationService,
                              ISelectConfigurationUiService selectConfigurationUiService,
                              INavigationService navigationService,
                              ILocalizationResourceManager resourceManager,
                              IPopupService popupService,
                              IUserDialogs userDialogs,
                              IFeatureManager featureManager,
                              IPreferences settings,
                              IKeyService keyService,
                              IInfoUtils infoUtils) : base(configurationService,
                                                           selectConfigurationUiService,
                                                           navigationService,
                                                           resourceManager,
                                                           popupService,
                                                           userDialogs,
                                                           settings,
                                                           keyService,
                                                           infoUtils)
    {
        Title = new LocalizedString(() => AppResources.F_Navigation_Home ?? "");

        InitialiseBasicModeGui();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each read of a command property creates a new Command; InitialiseBasicModeGui reads each one
    /// once and stores that instance in the button's ChildCommand.
    /// </summary>
    public ICommand TuningButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnTuningButtonCommand); }
    }
    public ICommand PowerOnDelayButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnPowerOnDelayButtonCommand); }
    }
    public ICommand ConstantLumenButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnConstantLumenButtonCommand); }
    }
    public ICommand DimmingButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnDimmingButtonCommand); }
    }
    public ICommand LuminaireInfoButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnLuminaireInfoButtonCommand); }
    }
    public ICommand CopyAndPasteButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnCopyAndPasteButtonCommand); }
    }
    public ICommand ReportButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnReportButtonCommand); }
    }
    public ICommand ProtectionButtonCommand
    {
        get { return new Microsoft.Maui.Controls.Command(OnProtectionButtonCommand); }
    }

    #endregion

    #region Methods

    private void InitialiseBasicModeGui()
    {
        // The feature manager is resolved from the IoC container here; GetFeaturesByType then
        // picks one IFeatureInfo per type from this list for each button to wrap.
        var features = Syrovio.T4TFieldBackend.IoCProvider.Resolve<Syrovio.TFTBackend.DataModel.IFeatureManager>().GetAllFeaturesInfoList();

        TuningBtn = new FeatureInfoButton(GetFeaturesByType(FeatureType.TuningFactor, features));
        SetGraphicalInfo(TuningBtn, "tuning.png", new LocalizedString(() => _resourceManager["F_BMmenuTuning"]), TuningButtonCommand);

        PowerOnDelayBtn = new FeatureInfoButton(GetFeaturesByType(FeatureType.PowerOnDelay, features));
        SetGraphicalInfo(PowerOnDelayBtn, "icon_clock.png", new LocalizedString(() => _resourceManager["PowerOnDelay"]), PowerOnDelayButtonCommand);

        DimmingBtn = new FeatureInfoButton(GetFeaturesByType(FeatureType.AstroDIM, features));
        SetGraphicalInfo(DimmingBtn, "dimming.png", new LocalizedString(() => _resourceManager["F_BMMenuDimming"]), DimmingButtonCommand);

        ConstantLumenBtn = new FeatureInfoButton(GetFeaturesByType(FeatureType.ConstantLumen, features));
        SetGraphicalInfo(ConstantLumenBtn, "constant_lumen.png", new LocalizedString(() => _resourceManager["F_Report_CostantLumen"]), ConstantLumenButtonCommand);

        LuminaireInfoBtn = new FeatureInfoButton(GetFeaturesByType(FeatureType.LuminaireInfo, features));
        SetGraphicalInfo(LuminaireInfoBtn, "luminaire_info.png", new LocalizedString(() => _resourceManager["F_LuminaireInfo"]), LuminaireInfoButtonCommand);

        // Raises change notifications on the five feature buttons so their bound views reflect the
        // wrapped feature info.
        UpdateFeaturesButtonStatus();

        // The three action buttons are always enabled, carry no feature info and only navigate.
        CopyConfigurationBtn = new Syrovio.T4TField.Maui.Controls.ImageButton();
        CopyConfigurationBtn.IconLink = "copy_paste_old.png";
        CopyConfigurationBtn.IsEnabled = true;
        CopyConfigurationBtn.Label = new LocalizedString(() => _resourceManager["F_BMMenuCopyPaste"]);
        CopyConfigurationBtn.ChildCommand = CopyAndPasteButtonCommand;

        ReportBtn = new Syrovio.T4TField.Maui.Controls.ImageButton();
        ReportBtn.IconLink = "report_home.png";
        ReportBtn.IsEnabled = true;
        ReportBtn.Label = new LocalizedString(() => _resourceManager["F_Report"]);
        ReportBtn.ChildCommand = ReportButtonCommand;

        OEMkeyBtn = new Syrovio.T4TField.Maui.Controls.ImageButton();
        OEMkeyBtn.IconLink = "oem_key_list.png";
        OEMkeyBtn.IsEnabled = true;
        OEMkeyBtn.Label = new LocalizedString(() => _resourceManager["F_BMMenuProtection"]);
        OEMkeyBtn.ChildCommand = ProtectionButtonCommand;

        FeatureButtonList.Add(DimmingBtn);
        FeatureButtonList.Add(PowerOnDelayBtn);
        FeatureButtonList.Add(TuningBtn);
        FeatureButtonList.Add(ConstantLumenBtn);
        FeatureButtonList.Add(LuminaireInfoBtn);

        // Puts the screen in the no-ECG state; this must come after the five feature buttons are
        // assigned, since the reset dereferences each button's FeatureInfo.
        OnRemoveSelectedECGCommand();
    }
    /// <summary>
    /// Sets the icon, label and command of a feature button, plus the warning, error and lock icons
    /// shared by every basic-mode feature button.
    /// </summary>
    private void SetGraphicalInfo(FeatureInfoButton fetaureButton, string ImageLink, LocalizedString FeatureName, ICommand Command)
    {
        fetaureButton.IconLink = ImageLink;
        fetaureButton.Label = FeatureName;
        fetaureButton.WarningIconLink = "f_warning_bm.png";
        fetaureButton.ErrorIconLink = "f_error_bm.png";
        fetaureButton.LockMasterIconLink = "lock_master_bm.png";
        fetaureButton.LockServiceIconLink = "lock_service_bm.png";
        fetaureButton.ChildCommand = Command;
    }

    /// <summary>
    /// Runs the base reset, shows the ECG selector instead of the info box, then marks all five
    /// features unavailable and unlocked and refreshes the buttons; start-up uses this same path.
    /// </summary>
    public override void OnRemoveSelectedECGCommand()
    {
        base.OnRemoveSelectedECGCommand();

        IsSelectECGVisible = true;
        IsECGInfoBoxVisible = false;

        TuningBtn.FeatureInfo.IsAvailable = false;
        ConstantLumenBtn.FeatureInfo.IsAvailable = false;
        DimmingBtn.FeatureInfo.IsAvailable = false;
        LuminaireInfoBtn.FeatureInfo.IsAvailable = false;
        PowerOnDelayBtn.FeatureInfo.IsAvailable = false;

        TuningBtn.FeatureInfo.Lock = ProtectionLock.None;
        PowerOnDelayBtn.FeatureInfo.Lock = ProtectionLock.None;
        ConstantLumenBtn.FeatureInfo.Lock = ProtectionLock.None;
        DimmingBtn.FeatureInfo.Lock = ProtectionLock.None;
        LuminaireInfoBtn.FeatureInfo.Lock = ProtectionLock.None;

        UpdateFeaturesButtonStatus();
    }


    /// <summary>
    /// Re-raises change notifications for every property of each feature button so bound views
    /// re-read the FeatureInfo state; it does not change that state itself.
    /// </summary>
    private void UpdateFeaturesButtonStatus()
    {
        TuningBtn.OnAllPropertiesChanged();
        PowerOnDelayBtn.OnAllPropertiesChanged();
        ConstantLumenBtn.OnAllPropertiesChanged();
        DimmingBtn.OnAllPropertiesChanged();
        LuminaireInfoBtn.OnAllPropertiesChanged();
    }

    /// <summary>
    /// Called when the feature list changes; it only refreshes the buttons and awaits nothing, so
    /// it completes synchronously.
    /// </summary>
    protected async override Task FeatureListUpdated()
    {
        UpdateFeaturesButtonStatus();
    }

    /// <summary>
    /// Looks up the TuningFactorFeature by name in the current feature list. In fixed-current mode
    /// it shows a confirmation: if the button's lock is Service the dialog shows a fixed text and
    /// the method returns whatever the answer; otherwise a confirmed answer switches the mode to
    /// PWMCurrent and continues, and a declined one returns. In any other mode it goes straight to
    /// the carousel.
    /// </summary>
    private async void OnTuningButtonCommand(object obj)
    {
        System.Console.WriteLine("TuningButton");

        List<IFeature> listFeature = _featureManager.GetFeatureList();
        TuningFactorFeature? TuningFeature = (TuningFactorFeature)listFeature.Find(x => x.Name == "TuningFactorFeature");

        if (TuningFeature.OperatingCurrentMode == OperatingCurrentMode.FixedCurrent)
        {
            var message = new ConfirmConfig(); 
            if (TuningBtn.FeatureInfo.Lock == ProtectionLock.Service)
            {
                message.Message = "NON PUOI MODIFICARE";
            }
            else
            {
                message.Message = AppResources.F_LSChangeToFixedCurrent;
            }
            // The lock is checked again here so that confirming the Service-locked message never
            // changes the mode.
            if (await _userDialogs.ConfirmAsync(message) == true && TuningBtn.FeatureInfo.Lock != ProtectionLock.Service)
            {
                //change operator mode to PWM
                TuningFeature.OperatingCurrentMode = OperatingCurrentMode.PWMCurrent;

            }
            else return;
        }

        // Opens the carousel in basic mode with the full button list and TuningFactor as the
        // feature to show; every navigation in this class passes true as the third argument.
        FeaturesCarouselViewModel.CarouselParameter<TuningFactorView> Params = new FeaturesCarouselViewModel.CarouselParameter<TuningFactorView>(FeaturesCarouselViewModel.T4TFAppMode.BASIC_MODE, FeatureButtonList, FeatureType.TuningFactor);
        await _navigationService.NavigateToPageAsync(typeof(FeaturesCarouselView), Params, true);
    }
    /// <summary>
    /// The dimming, power-on delay, constant lumen and luminaire info commands differ only in the
    /// view type and FeatureType given to the carousel parameter.
    /// </summary>
    private async void OnDimmingButtonCommand()
    {
        System.Console.WriteLine("DimmingButton");
        FeaturesCarouselViewModel.CarouselParameter<AstroDimView> Params = new FeaturesCarouselViewModel.CarouselParameter<AstroDimView>(FeaturesCarouselViewModel.T4TFAppMode.BASIC_MODE, FeatureButtonList, FeatureType.AstroDIM);
        await _navigationService.NavigateToPageAsync(typeof(FeaturesCarouselView), Params, true);
    }
    private async void OnPowerOnDelayButtonCommand()
    { 
        System.Console.WriteLine("PowerOnDelayButton");
        FeaturesCarouselViewModel.CarouselParameter<PowerOnDelayView> Params = new FeaturesCarouselViewModel.CarouselParameter<PowerOnDelayView>(FeaturesCarouselViewModel.T4TFAppMode.BASIC_MODE, FeatureButtonList, FeatureType.PowerOnDelay);
        await _navigationService.NavigateToPageAsync(typeof(FeaturesCarouselView), Params, true);
    }
    private async void OnConstantLumenButtonCommand()
    {
        System.Console.WriteLine("ConstantLumenButton");
        FeaturesCarouselViewModel.CarouselParameter<ConstantLumenView> Params = new FeaturesCarouselViewModel.CarouselParameter<ConstantLumenView>(FeaturesCarouselViewModel.T4TFAppMode.BASIC_MODE, FeatureButtonList, FeatureType.ConstantLumen);
        await _navigationService.NavigateToPageAsync(typeof(FeaturesCarouselView), Params, true);
    }
    private async void OnLuminaireInfoButtonCommand()
    {
        System.Console.WriteLine("LuminaireInfoButton");
        FeaturesCarouselViewModel.CarouselParameter<LuminaireInfoView> Params = new FeaturesCarouselViewModel.CarouselParameter<LuminaireInfoView>(FeaturesCarouselViewModel.T4TFAppMode.BASIC_MODE, FeatureButtonList, FeatureType.LuminaireInfo);
        await _navigationService.NavigateToPageAsync(typeof(FeaturesCarouselView), Params, true);
    }
    /// <summary>
    /// The protection, copy-paste and report pages are opened with a null parameter.
    /// </summary>
    private async void OnProtectionButtonCommand()
    {
        await _navigationService.NavigateToPageAsync(typeof(ProtectionView), null, true);
    }

    private async void OnCopyAndPasteButtonCommand()
    {
        await _navigationService.NavigateToPageAsync(typeof(CopyPasteConfigurationView), null, true);
    }

    private async void OnReportButtonCommand()
    {
        await _navigationService.NavigateToPageAsync(typeof(ReportView), null, true);
    }

    /// <summary>
    /// Returns the first feature info whose FeatureType matches; First throws
    /// InvalidOperationException if the list holds none of that type, which would abort
    /// construction.
    /// </summary>
    private IFeatureInfo GetFeaturesByType(FeatureType featureType, List<IFeatureInfo> ListOfFeatures)
    {
        return ListOfFeatures.Where(x => x.FeatureType == featureType).First();
    }

    /// <summary>
    /// Runs the base resume handling, then refreshes the feature buttons so their bound views
    /// re-read the current FeatureInfo.
    /// </summary>
    public override void Resumed()
    {
        base.Resumed();
        UpdateFeaturesButtonStatus();
    }

    #endregion
}
