/*
 * Hosts a carousel of feature pages, tracks which page is showing, and runs the
 * partial-programming flow that writes the current configuration to a device. ApplyPageParameters
 * loads the pages, app mode and feature list from a CarouselBaseParameter, and SetCurrentPage then
 * derives the title, bar height and button state for the visible page. The same derivation runs
 * again each time the carousel position changes. The programming command goes through an adapter
 * check, an optional service-password check, the positioning guide and a programming popup that
 * calls back into ProgramDevice. The operating-mode subscription made in the constructor is
 * removed in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LocalizationResourceManager.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Controls;
using Syrovio.T4TField.Maui.Enum;
using Syrovio.T4TField.Maui.Pages.Features;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Pages.ProgrammingInterface;
using Syrovio.T4TField.Maui.Pages.TemplateSelectors;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TFieldBackend;

using Syrovio.TFTBackend;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.PasswordService.Contracts;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using static Microsoft.Maui.Controls.ItemsView;

namespace Syrovio.T4TField.Maui.Pages.Features;

public class FeaturesCarouselViewModel : ConnectionBaseViewModel, IPageNavigation
{
    /// <summary>
    /// The parameter must be a CarouselBaseParameter whose Pages holds at least StartPosition + 1
    /// views, because SelectedFeature and StartPosition are read without a null fallback and
    /// SetCurrentPage indexes Pages. The CarouselParameter constructors leave StartPosition at 0,
    /// so the first page is shown unless the caller sets it.
    /// </summary>
    public void ApplyPageParameters( object parameter)
    {
        FeaturesViews = (parameter as CarouselBaseParameter)?.Pages;
        AppMode = (parameter as CarouselBaseParameter)?.AppMode;
        FeaturesList = (parameter as CarouselBaseParameter)?.FeaturesList;
        SelectedFeature = ((parameter as CarouselBaseParameter)?.SelectedFeature).Value;
        Position = (parameter as CarouselBaseParameter).StartPosition;
        SetCurrentPage(Position);

        // Headers is built in the constructor with a single entry, so this prints 1.
        Console.WriteLine($"Items count: {Headers?.Count}");
    }

    #region private property

    private readonly IConfigurationService _configurationService;
    private readonly IUserDialogs _userDialogs;
    private readonly IKeyService _keyService;
    private readonly IPasswordService _passwordService;
    private readonly IPopupService _popupService;
    private readonly INavigationService _navigationService;

    private FeaturesTemplateSelector featuresTemplateSelector;

    private ContentView _currentPage;

    private int _position;
    private int _isGlobalParamBarVisible;
    private int _isProgramButtonVisible;

    /// <summary>
    /// Nullable and filled from the navigation parameter; SetMode treats null the same as basic
    /// mode.
    /// </summary>
    private T4TFAppMode? AppMode;
    private bool isAdvancedMode;

    #endregion

    #region public property
    public int StartPosition { set; get; }
    public bool IsAdvancedMode { get => isAdvancedMode; set { isAdvancedMode = value; } }

    private bool isPartialProgramminBtnEnable;

    /// <summary>
    /// Set to true in InitHeadersType and copied into the single carousel header.
    /// </summary>
    private bool isFeaturesCarouselEditable = false;

    public bool IsPartialProgramminBtnEnable
    {
        get => isPartialProgramminBtnEnable;
        set
        {
            isPartialProgramminBtnEnable = value;
            OnPropertyChanged(nameof(IsPartialProgramminBtnEnable));
        }
    }


   
    private FeatureType selectedFeature;
    public FeatureType SelectedFeature { get => selectedFeature; set { selectedFeature = value; } }
    private ObservableCollection<FeatureInfoButton> featuresList;
    public ObservableCollection<FeatureInfoButton> FeaturesList { get => featuresList; set { featuresList = value; } }
    #endregion


    public AsyncRelayCommand PartialProgramingCommand { get; private set; }
    /// <summary>
    /// The messenger registration made here stays active until Cleanup unregisters it, so Cleanup
    /// must run when the page is left.
    /// </summary>
    public FeaturesCarouselViewModel( IConfigurationService configurationService, IUserDialogs userDialogs, IKeyService keyService, IPreferences settings, IPasswordService passwordService, IPopupService popupService, INavigationService navigationService, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
    {
        _configurationService = configurationService;
        _userDialogs = userDialogs;
        _keyService = keyService;
        _passwordService = passwordService;
        _popupService = popupService;
        _navigationService = navigationService;

        PositionSelectedCommand = new RelayCommand<SelectedPositionChangedEventArgs>(OnPositionChanged);
        PartialProgramingCommand = new AsyncRelayCommand(OnPartialProgramingCommand);

        featuresTemplateSelector = new FeaturesTemplateSelector();

        SubscribeToMessages();

        // Init headers dynamically
        InitHeadersType();
    }

    /// <summary>
    /// Builds exactly one header, an editable AstroMode entry; there is no header per page.
    /// </summary>
    private void InitHeadersType()
    {
        Headers = new ObservableCollection<HeaderCarouselObject>();

        HeaderCarouselObject h2 = new HeaderCarouselObject();
        isFeaturesCarouselEditable = true;
        h2.IsEditable = isFeaturesCarouselEditable;
        h2.type = HeaderCarousel.AstroMode;
        Headers.Add(h2);
    }

    private void SubscribeToMessages()
    {
        // The handler receives the event as m and passes it on; the registration is keyed on this
        // instance, which Unregister uses to remove it.
        WeakReferenceMessenger.Default.Register<SelectedOperatingModeEvent>(this, (r, m) =>
        {
            OnChangeOperatingMode(m);
        });
    }

    private void UnsubscribeToMessages()
    {
        WeakReferenceMessenger.Default.Unregister<SelectedOperatingModeEvent>(this);
    }

    /// <summary>
    /// Copies the constant-lumen view model's eight adjustment levels into the feature's Time1 to
    /// Time8 as duty-cycle values. Time1 always passes 0 as its second argument, and the other
    /// seven pass the matching view-model Time value. The results are truncated to long by the
    /// casts.
    /// </summary>
    private void ConvertCloToTag(IConstantLumenFeature constantLumenFeature, ConstantLumenViewModel constantLumenViewModel)
    {
        // If the NFC3 defaults fail validation, NFC3 is disabled and the feature's Time values
        // keep whatever they held before.
        if (!constantLumenViewModel.ValidateNFC3DefaultValues())
        {
            constantLumenViewModel.DisableNFC3();
            return;
        }

        constantLumenFeature.Time1 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel1, 0);
        constantLumenFeature.Time2 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel2, constantLumenViewModel.Time2);
        constantLumenFeature.Time3 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel3, constantLumenViewModel.Time3);
        constantLumenFeature.Time4 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel4, constantLumenViewModel.Time4);
        constantLumenFeature.Time5 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel5, constantLumenViewModel.Time5);
        constantLumenFeature.Time6 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel6, constantLumenViewModel.Time6);
        constantLumenFeature.Time7 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel7, constantLumenViewModel.Time7);
        constantLumenFeature.Time8 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel8, constantLumenViewModel.Time8);
    }



    /// <summary>
    /// Flow: adapter ready, then view-model edits copied into their feature objects, then a
    /// password check when any listed feature is service-locked, then the positioning guide and
    /// programming popup. Each failing branch ends in an alert and does not program.
    /// </summary>
    async Task OnPartialProgramingCommand()
    {

        if (CheckIfAdapterIsReady())
        {
            // Edits on the visible constant-lumen page are written into its feature only when that
            // feature is flagged NFC3, so the values reach the device before programming.
            if (CurrentCarouselPage.BindingContext is ConstantLumenViewModel && (CurrentCarouselPage.BindingContext as ConstantLumenViewModel).ConstantLumenFeature.IsNFC3 == true)
            {
                ConvertCloToTag((CurrentCarouselPage.BindingContext as ConstantLumenViewModel).ConstantLumenFeature, CurrentCarouselPage.BindingContext as ConstantLumenViewModel);
            }

            // Vendor-specific content is refreshed from the text the user entered on the luminaire
            // info page before the configuration is read for programming.
            if (CurrentCarouselPage.BindingContext is LuminaireInfoViewModel && (CurrentCarouselPage.BindingContext as LuminaireInfoViewModel).LuminaireInfoFeature != null)
            {
                LuminaireInfoViewModel viewModel = CurrentCarouselPage.BindingContext as LuminaireInfoViewModel;
                viewModel.LuminaireInfoFeature.UpdateVendorSpecificContent(viewModel.AdditionalLuminaireInformation);
            }

            if (ServicePasswordRequired())
            {
                // -999 marks that no service password ID is stored; any other value is used as the
                // key for the password lookup.
                int passwordId = Preferences.Get("CurrentServicePasswordID", -999);
                if (passwordId != -999)
                {
                    var pswByte = await _passwordService.QueryById(passwordId);

                    if (await Authenticate(pswByte))
                    {
                        await OpenProgrammingViewModelAsync();
                    }
                    else
                    {
                        await _userDialogs.AlertAsync(AppResources.F_ServicePasswordNotValid);
                    }
                }
                else
                {
                    await _userDialogs.AlertAsync(AppResources.F_NoServicePasswordSetted);
                }
            }
            else
            {
                await OpenProgrammingViewModelAsync();
            }
        }
        else
        {
            await _userDialogs.AlertAsync(GetAdapterDisabledMessage());
        }
    }

    /// <summary>
    /// Completes synchronously: on a valid password it also registers that password with the key
    /// service for the programming step, and otherwise leaves the key service untouched and returns
    /// false.
    /// </summary>
    public async Task<bool> Authenticate(PasswordEntry passwordEntry)
    {
        if (_keyService.ValidateServicePassword(passwordEntry.Password()))
        {
            _keyService.SetServicePasswordForDeviceProgramming(passwordEntry.Password());
            return await Task.FromResult(true);
        }

        return await Task.FromResult(false);
    }

    private async Task OpenProgrammingViewModelAsync()
    {
        // The adapter is checked again here because this method is also reached after awaiting the
        // password lookup and authentication.
        if (CheckIfAdapterIsReady())
        {
            await ShowPositionGuidePopup();
        }
        else
        {
            await _userDialogs.AlertAsync(GetAdapterDisabledMessage());
        }
    }

    private async Task ShowPositionGuidePopup()
    {
        // The stored flag is only read here and is not set by this class. When it is false, the
        // guide page opens and receives ProgramDevicePopup as its callback, so programming
        // continues from the guide.
        bool positionGuideAlreadyShown = Preferences.Get("IsPositioningGuidePopupShown", false);

        if (positionGuideAlreadyShown)
        {
            await ProgramDevicePopup();
        }
        else
        {
            var parameter = new BTGuidePopupParameter(isModal: true);
            //Define the callBack Action  
            parameter.Action = ProgramDevicePopup;

            await _navigationService.NavigateToPageAsync(typeof(PositioningGuideView), parameter, true);
        }
    }

    /// <summary>
    /// Packs the four password fields into a 4-byte array in field order; each cast keeps only the
    /// low 8 bits of its value.
    /// </summary>
    private byte[] getServicePasswordByteArray(PasswordEntry Password)
    {
        byte[] data = new byte[] { (byte)Password.PasswordByte1, (byte)Password.PasswordByte2, (byte)Password.PasswordByte3, (byte)Password.PasswordByte4 };

        return data;

    }

    private async Task ProgramDevicePopup()
    {
        // The programming popup invokes ProgrammingAction with its own view model, programming
        // service and cancellation token, so ProgramDevice runs under the popup's control.
        var parameter = new ProgrammingParameter(isModal: true)
        {
            ProgrammingAction = (viewModel, programmingService, ct) => ProgramDevice(viewModel, programmingService, ct),
            Title = new LocalizedString(() => AppResources.F_ProgrammingViewWritingPopupTitle),
            TextDialogAfterAction = AppResources.F_DialogProgrammingSuccessfulText,
            ProgrammingType = ProgrammingType.Write
        };

        await _navigationService.ShowPopupAsync(typeof(ProgrammingView), parameter);
    }

    /// <summary>
    /// Returns true after writing the configuration properties under the "userEntries" key.
    /// Password, cancellation and operation failures are rethrown to the popup, while any other
    /// exception is logged and turns into a false result.
    /// </summary>
    private async Task<bool> ProgramDevice(BaseViewModel vm, IProgrammingService programmingService, CancellationToken cancellationToken)
    {
        try
        {
            if (programmingService.IsSameDevice())
            {


                // Every configuration property held by the configuration service is sent, not only
                // those of the visible page.
                IEnumerable<EcgProperty> configurationSettings = _configurationService.GetConfigurationProperties();

                //Program settings on device
                programmingService.ProgramConfiguration(configurationSettings, "userEntries");

                // Assigning the current value back still goes through the setter, which raises
                // PropertyChanged so bindings re-read the flag.
                IsPartialProgramminBtnEnable = IsPartialProgramminBtnEnable;
                return true;
            };
            // A device that differs from the one the configuration belongs to raises error code
            // -22. The OperationFailedException handler below catches it, logs it and rethrows it.
            throw new OperationFailedException("CopyAndPasteViewModel.PasteDevice: incompatible devices", -22);
        }
        catch (RFPasswordFailedException ex)
        {
            Logger.Exception("CopyAndPasteViewModel.PasteDevice: RF password command failed.", ex);
            throw;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (OperationFailedException ex)
        {
            Logger.Exception("CopyAndPasteViewModel.PasteDevice", ex);
            throw;
        }
        catch (Exception e)
        {
            Logger.Exception("ProgrammDevice", e);
            // As in the success path, the unchanged flag is re-announced through PropertyChanged
            // before returning false.
            IsPartialProgramminBtnEnable = IsPartialProgramminBtnEnable;
            return false;
        }
    }


    public bool ServicePasswordRequired()
    {
        // True when at least one listed feature carries the Service protection lock. For example,
        // one Service-locked feature among five is enough to require the password.
        return FeaturesList.Where(x => x.FeatureInfo.Lock == ProtectionLock.Service).Count() > 0;
    }

    public override Task Cleanup()
    {
        // Every page's BindingContext is cast to BaseFeatureViewModel, so each page view model is
        // cleaned up before the messenger unsubscription and the base cleanup.
        foreach (var view in FeaturesViews)
        {
            ((view as ContentView).BindingContext as BaseFeatureViewModel).Cleanup();
        }

        UnsubscribeToMessages();

        return base.Cleanup();
    }

    private void SetCurrentPage(int position)
    {
        // SetMode runs first because IsAdvancedMode feeds both the AstroDimInformationView test
        // and ShowHideProgramButtonByMode below.
        SetMode();

        CurrentCarouselPage = FeaturesViews.ElementAt(position);

        var context = CurrentCarouselPage.BindingContext;

        // The global parameter bar gets 60 for an AstroDim page, and for an AstroDim information
        // page only in advanced mode. Every other page gets 0.
        if (CurrentCarouselPage is AstroDimView || (IsAdvancedMode && CurrentCarouselPage is AstroDimInformationView))
        {
            IsGlobalParamBarVisible = 60;
        }
        else
        {
            IsGlobalParamBarVisible = 0;
        }

        Title = (context as BaseFeatureViewModel).Title;

        // PWM settings, constant lumen and DALI DT6 always enable the partial programming button.
        // Any other feature uses the IsEditable value of the visible page's view model. For
        // example, a read-only page of another feature disables the button.
        if (SelectedFeature == FeatureType.PWM_SETTINGS || SelectedFeature == FeatureType.CONSTANT_LUMEN)
        {
            IsPartialProgramminBtnEnable = true;
        }
        else if (SelectedFeature == FeatureType.DALI_DT6)
        {
            IsPartialProgramminBtnEnable = true;
        }
        else
        {
            IsPartialProgramminBtnEnable = (context as BaseFeatureViewModel).IsEditable;
        }

        ShowHideProgramButtonByMode();
    }

    private void OnChangeOperatingMode(SelectedOperatingModeEvent ev)
    {
        // The button is re-enabled on a mode change only for PWM settings and constant lumen;
        // other features keep their current state.
        if (SelectedFeature == FeatureType.PWM_SETTINGS || SelectedFeature == FeatureType.CONSTANT_LUMEN)
        {
            IsPartialProgramminBtnEnable = true;
        }
    }

    private void ShowHideProgramButtonByMode()
    {
        // The program button gets 0 in advanced mode and 50 otherwise.
        if (IsAdvancedMode == true)
        {
            _isProgramButtonVisible = 0;
        }
        else
        {
            _isProgramButtonVisible = 50;
        }
    }

    private void SetMode()
    {
        // Equals on the nullable mode gives false for null, so a missing mode falls through to
        // basic mode.
        if (AppMode.Equals(T4TFAppMode.ADVANCED_MODE))
        {
            IsAdvancedMode = true;
        }
        else
        {
            IsAdvancedMode = false;
        }
    }



    /// <summary>
    /// Carries everything ApplyPageParameters reads. The generic subclasses fill Pages, and
    /// StartPosition stays 0 unless set by the caller.
    /// </summary>
    public class CarouselBaseParameter : BaseViewModelParameter
    {
        public CarouselBaseParameter(bool isModal,T4TFAppMode appMode, ObservableCollection<FeatureInfoButton> featuresList,   FeatureType selectedFeature )
        : base(isModal)
        {
            SelectedFeature = selectedFeature;
            AppMode = appMode;
            FeaturesList = featuresList;
        }
        public T4TFAppMode AppMode { get; set; }
        public FeatureType SelectedFeature { get; set; }
        public ObservableCollection<FeatureInfoButton> FeaturesList {get; set;}
        public ObservableCollection<ContentView> Pages { get; set; }
        public int StartPosition { get; set; }

    }

    public class CarouselParameter<T> : CarouselBaseParameter
    where T : ContentView
    {
        public CarouselParameter(T4TFAppMode appMode,ObservableCollection<FeatureInfoButton> featuresList,FeatureType selectedFeature) : base(true, appMode, featuresList, selectedFeature)
        {
            // Resolving the view from the container gives a one-page carousel whose single page
            // sits at position 0.
            Pages =
            [
                IoCProvider.Resolve<T>()
            ];
        }
    }

    public class CarouselParameter<T1, T2> : CarouselBaseParameter
    where T1 : ContentView
    where T2 : ContentView
    {
        public CarouselParameter(T4TFAppMode appMode, ObservableCollection<FeatureInfoButton> featuresList,FeatureType selectedFeature) : base(true,appMode,featuresList,selectedFeature)
        {
            // Pages are placed in type-argument order, so T1 is at position 0 and T2 at position
            // 1.
            Pages =
                [
                    IoCProvider.Resolve<T1>(),
                    IoCProvider.Resolve<T2>(),
                ];
        }
    }

    public enum T4TFAppMode
    {
        /// <summary>
        /// The values are explicit, so the enum's integer values do not depend on member order.
        /// </summary>
        ADVANCED_MODE = 0,
        BASIC_MODE = 1,
    }

    #region event

    // Handling of the event that is invoked by the PositionIndicator as user scrolled the infinite Carousel
    private void OnPositionChanged(SelectedPositionChangedEventArgs pos)
    {
        // The carousel reports its position, which is cast to int and used to recompute the title,
        // bar height and button state for the newly visible page.
        SetCurrentPage((int)pos.SelectedPosition);
    }
    #endregion

    #region public property
    public FeaturesTemplateSelector FeaturesTemplateSelector
    {
        get
        {
            return featuresTemplateSelector;
        }
    }

    /// <summary>
    /// SetProperty raises a change notification only when a different view is assigned.
    /// </summary>
    public ContentView CurrentCarouselPage
    {
        get => _currentPage;
        set => SetProperty(ref _currentPage, value, nameof(CurrentCarouselPage));
    }

    public ObservableCollection<ContentView> FeaturesViews { get; private set; }

    public ICommand PositionSelectedCommand { get; set; }

    public ObservableCollection<HeaderCarouselObject> Headers { get; private set; }

    /// <summary>
    /// Set from StartPosition in ApplyPageParameters before the first SetCurrentPage call.
    /// </summary>
    public int Position
    {
        get => _position;
        set => SetProperty(ref _position, value, nameof(Position));
    }

    /// <summary>
    /// Holds 60 or 0, as chosen by SetCurrentPage.
    /// </summary>
    public int IsGlobalParamBarVisible
    {
        get => _isGlobalParamBarVisible;
        set => SetProperty(ref _isGlobalParamBarVisible, value, nameof(IsGlobalParamBarVisible));
    }

    /// <summary>
    /// Holds 0 or 50, as chosen from the app mode.
    /// </summary>
    public int IsProgramButtonVisible
    {
        get => _isProgramButtonVisible;
        set => SetProperty(ref _isProgramButtonVisible, value, nameof(IsProgramButtonVisible));
    }
    #endregion
}
