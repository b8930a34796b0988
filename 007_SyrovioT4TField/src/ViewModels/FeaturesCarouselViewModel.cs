/*
 * Drives a modal carousel of feature pages for a lighting driver and writes the edited
 * configuration to the connected device. Start unpacks a CarouselBaseParameter, then
 * SetCurrentPage derives the mode, visibility values and program-button state from the page on
 * show. The same refresh runs after every swipe, arriving through PositionSelectedCommand. The
 * partial-programming command converts page data into its device form and checks the adapter and,
 * when a feature is locked, the stored service password. It then opens a positioning guide or goes
 * straight to the programming popup, which calls back into ProgramDevice. The enable flag for the
 * program button is also updated by messenger events and by page property changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Syrovio.T4TField.Extensions;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TField.Resources;
using Syrovio.T4TField.ViewModels.FeaturesViewModel;
using Syrovio.T4TField.Views.TemplateSelectors;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.PasswordService.Contracts;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Syrovio.T4TField.ViewModels
{
    public class FeaturesCarouselViewModel
        : ConnectionBaseViewModel
    {
        /// <summary>
        /// Carries everything Start reads: the pages, mode, feature list, selected feature and
        /// start position. StartPosition is never set by the constructors here, so it stays 0
        /// unless the caller assigns it.
        /// </summary>
        public abstract class CarouselBaseParameter
            : BaseViewModelParameter
        {
            public T4TFAppMode AppMode;

            public CarouselBaseParameter(bool isModal, T4TFAppMode appMode, ObservableCollection<FeatureInfoButton> featuresList, FeatureType selectedFeature) : base(isModal)
            {
                SelectedFeature = selectedFeature;
                AppMode = appMode;
                FeaturesList = featuresList;
            }

            public FeatureType SelectedFeature { get; set; }

            public ObservableCollection<FeatureInfoButton> FeaturesList { get; set; }
            public MvxObservableCollection<BaseFeatureViewModel> Pages { get; set; }

            public int StartPosition { get; set; }
        }

        /// <summary>
        /// Builds a one-page carousel by constructing T through the MvvmCross IoC container, so T's
        /// constructor dependencies are resolved from registered services.
        /// </summary>
        public class CarouselParameter<T> : CarouselBaseParameter where T : BaseFeatureViewModel
        {
            public CarouselParameter(T4TFAppMode appMode, ObservableCollection<FeatureInfoButton> featuresList, FeatureType selectedFeature)
                : base(true, appMode, featuresList, selectedFeature)
            {
                Pages = new MvxObservableCollection<BaseFeatureViewModel>
                {
                    Mvx.IoCProvider.IoCConstruct(typeof(T)) as T
                };
            }
        }

        /// <summary>
        /// Two-page variant: T1 sits at position 0 and T2 at position 1, which is the index order
        /// SetCurrentPage uses with ElementAt.
        /// </summary>
        public class CarouselParameter<T1, T2> : CarouselBaseParameter where T1 : BaseFeatureViewModel where T2 : BaseFeatureViewModel
        {
            public CarouselParameter(T4TFAppMode appMode, ObservableCollection<FeatureInfoButton> featuresList, FeatureType selectedFeature)
                : base(true, appMode, featuresList, selectedFeature)
            {
                Pages = new MvxObservableCollection<BaseFeatureViewModel>
                {
                    Mvx.IoCProvider.IoCConstruct(typeof(T1)) as T1,
                    Mvx.IoCProvider.IoCConstruct(typeof(T2)) as T2
                };
            }
        }
        /// <summary>
        /// Start copies this value, and SetMode turns it into IsAdvancedMode, which drives the
        /// program-button value and whether AstroDimInformationViewModel shows the global parameter
        /// bar.
        /// </summary>
        public enum T4TFAppMode

        {
            ADVANCED_MODE,
            BASIC_MODE,
        }
        private readonly IConfigurationService _configurationService;
        private readonly IUserDialogs _userDialogs;
        private readonly IKeyService _keyService;
        private readonly ISettings _settings;
        private readonly IPasswordService _passwordService;
        /// <summary>
        /// Kept so the SelectedOperatingModeEvent subscription stays alive; Cleanup disposes it to
        /// end the subscription.
        /// </summary>
        private MvxSubscriptionToken _operatingModeToken;

        private readonly FeaturesTemplateSelector featuresTemplateSelector;

        private BaseFeatureViewModel _currentPage;
        private int _position;
        private int _isGlobalParamBarVisible;
        private int _isProgramButtonVisible;

        /// <summary>
        /// Nullable because Start fills it through a null-conditional cast; when it is null,
        /// SetMode falls back to basic mode.
        /// </summary>
        private T4TFAppMode? AppMode;
        private bool isAdvancedMode = false;
        private bool isFeaturesCarouselEditable = false;
        private ObservableCollection<FeatureInfoButton> featuresList;
        private FeatureType selectedFeature;
        private bool isPartialProgramminBtnEnable;

        public FeaturesCarouselViewModel(IConfigurationService configurationService, IUserDialogs userDialogs, IKeyService keyService, ISettings settings, IPasswordService passwordService
        )
        {
            _configurationService = configurationService;
            _userDialogs = userDialogs;
            _keyService = keyService;
            _settings = settings;
            _passwordService = passwordService;
            PositionSelectedCommand = new MvxCommand<SelectedPositionChangedEventArgs>(OnPositionChanged);
            PartialProgramingCommand = new MvxAsyncCommand(OnPartialProgramingCommand);
            featuresTemplateSelector = new FeaturesTemplateSelector();
            SubscribeToMessages();
        }

        /// <summary>
        /// Replaces Headers with a single editable AstroMode header, so calling it again never adds
        /// duplicates.
        /// </summary>
        private void InitHeadersType()
        {
            Headers = new List<HeaderCarouselObject>();
            HeaderCarouselObject headerElem = new HeaderCarouselObject();
            isFeaturesCarouselEditable = true;
            headerElem.IsEditable = isFeaturesCarouselEditable;
            headerElem.type = HeaderCarousel.AstroMode;
            Headers.Add(headerElem);
        }

        private void SubscribeToMessages()
        {
            _operatingModeToken = _messenger.Subscribe<SelectedOperatingModeEvent>(OnChangeOperatingMode);
        }
        void UnsubscribeToMessages()
        {
            _operatingModeToken.Dispose();
        }

        /// <summary>
        /// Turns the page's NFC3 settings into Time1 to Time8 on the feature. When the
        /// default-value check fails, NFC3 is disabled instead and the times keep their previous
        /// values.
        /// </summary>
        private void ConvertCloToTag(IConstantLumenFeature constantLumenFeature, ConstantLumenViewModel constantLumenViewModel)
        {
            if (!constantLumenViewModel.ValidateNFC3DefaultValues())
            {
                constantLumenViewModel.DisableNFC3();
            }
            else
            {
                constantLumenFeature.Time1 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel1);
                // Time1 is derived from its adjustment level alone, while Time2 to Time8 also pass
                // the page's matching time into CalculateDutyCycleLB.
                constantLumenFeature.Time2 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel2, constantLumenViewModel.Time2);
                constantLumenFeature.Time3 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel3, constantLumenViewModel.Time3);
                constantLumenFeature.Time4 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel4, constantLumenViewModel.Time4);
                constantLumenFeature.Time5 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel5, constantLumenViewModel.Time5);
                constantLumenFeature.Time6 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel6, constantLumenViewModel.Time6);
                constantLumenFeature.Time7 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel7, constantLumenViewModel.Time7);
                constantLumenFeature.Time8 = (long)constantLumenViewModel.CalculateDutyCycleLB(constantLumenViewModel.AdjustmentLevel8, constantLumenViewModel.Time8);
            }
        }

        /// <summary>
        /// Packs a text into a 101-byte block filled with 0xFF. The caller's first bytes start at
        /// index 0, and up to 60 bytes of the text take indices 41 to 100. Example: "AB" becomes
        /// 0x41 0x42 at indices 41 and 42, and indices 43 to 100 stay 0xFF.
        /// vendorSpecificContentFirstValues must not exceed 101 bytes, or CopyTo throws; any of its
        /// bytes past index 40 are overwritten by the text section.
        /// </summary>
        public ProgrammingValue ConverStringToPropertyValue(string value, byte[] vendorSpecificContentFirstValues)
        {
            // Encodes the text with the platform default encoding, renders the bytes as
            // dash-separated hex pairs, removes the dashes, and parses the hex back into bytes.
            byte[] toStringBytes = System.Text.Encoding.Default.GetBytes(value);
            string hexString = System.BitConverter.ToString(toStringBytes);
            hexString = hexString.Replace("-", "");
            byte[] vendorSpecificContent = HexArrayPropertyValue.ConvertHexStringToByteArray(hexString);
            // Text longer than 60 bytes is cut to its first 60; shorter text leaves the remaining
            // slots at 0xFF.
            byte[] vendorSpecificContentSecondValues = Enumerable.ToArray(Enumerable.Repeat<byte>(0xFF, 60));

            if(vendorSpecificContent.Length > 60)
            {
                Enumerable.Take(vendorSpecificContent, 60).ToArray().CopyTo(vendorSpecificContentSecondValues, 0);

            }
            else
            {
                vendorSpecificContent.CopyTo(vendorSpecificContentSecondValues, 0);

            }
            byte[] totalVendorSpecificContent = Enumerable.ToArray(Enumerable.Repeat<byte>(0xFF, 101));

            vendorSpecificContentFirstValues.CopyTo(totalVendorSpecificContent, 0);

            for (int i = 0; i < 60; i++)
            {
                totalVendorSpecificContent[41 + i] = vendorSpecificContentSecondValues[i];

            }
            return new ProgrammingValue(totalVendorSpecificContent);
        }

        /// <summary>
        /// Runs when the user taps the program button. The adapter is checked first, so nothing is
        /// converted or authenticated while it is off.
        /// </summary>
        private async Task OnPartialProgramingCommand()
        {
            if (CheckIfAdapterIsReady())
            {
                // Converts Constant Lumen settings only when the feature is flagged NFC3, so other
                // Constant Lumen pages are written unchanged.
                if (CurrentCarouselPage is ConstantLumenViewModel && ((ConstantLumenViewModel)CurrentCarouselPage).ConstantLumenFeature.IsNFC3)
                {
                    ConvertCloToTag(((ConstantLumenViewModel)CurrentCarouselPage).ConstantLumenFeature, (ConstantLumenViewModel)CurrentCarouselPage);

                }
                // Rebuilds VendorSpecificContent from the free-text luminaire information so that
                // the written configuration holds the edited text.
                if(CurrentCarouselPage is LuminaireInfoViewModel && ((LuminaireInfoViewModel)CurrentCarouselPage).LuminaireInfoFeature != null)
                {
                    ((LuminaireInfoViewModel)CurrentCarouselPage).LuminaireInfoFeature.VendorSpecificContent =
                        ConverStringToPropertyValue(((LuminaireInfoViewModel)CurrentCarouselPage).AdditionalLuminaireInformation, ((LuminaireInfoViewModel)CurrentCarouselPage).VendorSpecificContentFirstValues);
                }


                // A password is needed only if some feature in FeaturesList is locked with
                // SetLockContentUserA; otherwise programming opens directly.
                if (ServicePasswordRequired())
                {
                    // -999 is the default returned when no service password ID is stored, and it
                    // leads to the "no service password" alert.
                    int currentPasswordID = _settings.GetValueOrDefault("CurrentServicePasswordID", -999);
                    if (currentPasswordID != -999)
                    {
                        PasswordEntry CurrentPassword = await _passwordService.QueryById(currentPasswordID); ;
                        if (await Authenticate(CurrentPassword))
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
                await _userDialogs.AlertAsync(new AlertConfig { Message = GetAdapterDisabledMessage() });
            }
        }

        /// <summary>
        /// Completes synchronously. The password is handed to the key service for programming only
        /// after it validates, so a rejected password leaves the stored programming password
        /// untouched.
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

        /// <summary>
        /// Checks the adapter again because it may have been switched off during the password query
        /// and alerts.
        /// </summary>
        async Task OpenProgrammingViewModelAsync()
        {
            if (CheckIfAdapterIsReady())
            {
                await ShowPositionGuidePopup();
            }
            else
            {
                await _userDialogs.AlertAsync(new AlertConfig { Message = GetAdapterDisabledMessage() });
            }
        }

        /// <summary>
        /// Once the settings flag says the guide was shown, the programming popup opens directly.
        /// Otherwise the guide opens with ProgramDevicePopup as its follow-up action.
        /// </summary>
        async Task ShowPositionGuidePopup()
        {
            bool isPositionGuidePopupShown = _settings.GetValueOrDefault("IsPositioningGuidePopupShown", false);
            if (isPositionGuidePopupShown)
            {
                await ProgramDevicePopup();
                return;
            }
            ShowViewModel<PositioningGuideViewModel>(new PositioningGuideViewModel.BTGuidePopupParameter(true)
            {
                Action = ProgramDevicePopup
            });
        }

        private byte[] getServicePasswordByteArray(PasswordEntry Password)
        {
            byte[] servicePassword = new byte[] { (byte)Password.PasswordByte1, (byte)Password.PasswordByte2, (byte)Password.PasswordByte3, (byte)Password.PasswordByte4 };
            return servicePassword;
        }

        /// <summary>
        /// Opens the programming popup in write mode; the popup runs ProgramDevice and shows the
        /// success text afterwards.
        /// </summary>
        async Task ProgramDevicePopup()
        {

            this.MyShowViewModel<ProgrammingViewModel>(
               RequestType.Popup,
               new ProgrammingViewModel.ProgrammingParameter(true)
               {
                   Title = AppResources.F_ProgrammingViewWritingPopupTitle,
                   ProgrammingAction = ProgramDevice,
                   ProgrammingType = ProgrammingType.Write,
                   TextDialogAfterAction = AppResources.F_DialogProgrammingSuccessfulText
               });


        }

        /// <summary>
        /// Called by the programming popup with its own programming service. It returns true after
        /// writing, and false for unexpected errors, which are only logged. Password, cancellation
        /// and device-mismatch exceptions are passed on to the popup.
        /// </summary>
        async Task<bool> ProgramDevice(BaseViewModel vm, IProgrammingService programmingService, CancellationToken cancellationToken)
        {
            try
            {
                // Writes only when the connected device matches the one the configuration belongs
                // to; otherwise a mismatch error is thrown.
                if (programmingService.IsSameDevice())
                {
                    // The configuration service supplies the full set of configuration properties,
                    // not just the current page, so every edited feature is written together.
                    IEnumerable<EcgProperty> cells = _configurationService.GetConfigurationProperties();
                    programmingService.ProgramConfiguration(cells, "userEntries");
                    // Assigning the property to itself raises PropertyChanged again, so bindings
                    // refresh without the value changing.
                    IsPartialProgramminBtnEnable = IsPartialProgramminBtnEnable;
                    return true;
                }
                // The error code depends on the page: TuningFactorViewModel gets the TF mismatch
                // code, and every other page gets the CP code. This exception is caught by the
                // OperationFailedException handler below, logged, and thrown again.
                throw new OperationFailedException("CopyAndPasteViewModel.PasteDevice: incompatible devices", CurrentCarouselPage is TuningFactorViewModel ? (int)T4TErrorCode.RF_DeviceMismatch_TF : (int)T4TErrorCode.RF_DeviceMismatch_CP);
            }
            catch (RFPasswordFailedException rfPasswordFailedException)
            {
                Logger.Exception("CopyAndPasteViewModel.PasteDevice: RF password command failed.", rfPasswordFailedException);
                throw rfPasswordFailedException;
            }
            catch (OperationCanceledException e)
            {
                // Cancellation is thrown again before the general handler so that a cancel is not
                // reported as a failed write.
                throw e;
            }
            catch (OperationFailedException operationFailedException)
            {
                Logger.Exception("CopyAndPasteViewModel.PasteDevice", operationFailedException);
                throw operationFailedException;
             }
            catch (Exception e)
            {
                // Any other failure is logged and reported as false instead of being thrown.
                Logger.Exception("ProgrammDevice", e);
                IsPartialProgramminBtnEnable = IsPartialProgramminBtnEnable;
                return false;
            }
        }

        /// <summary>
        /// Order matters here. FeaturesViewModels and AppMode must be set before SetCurrentPage,
        /// because SetMode reads AppMode and the page is taken from FeaturesViewModels by index.
        /// </summary>
        public override void Start()
        {
            base.Start();
            FeaturesViewModels = (ClassParameter as CarouselBaseParameter)?.Pages;
            AppMode = (ClassParameter as CarouselBaseParameter)?.AppMode;
            FeaturesList = (ClassParameter as CarouselBaseParameter)?.FeaturesList;
            // .Value throws if ClassParameter is not a CarouselBaseParameter, so the view model
            // must be shown with one.
            SelectedFeature = ((ClassParameter as CarouselBaseParameter)?.SelectedFeature).Value;
            Position = ((CarouselBaseParameter)ClassParameter).StartPosition;
            SetCurrentPage(Position);
            InitHeadersType();
        }

        /// <summary>
        /// FeaturesList must already be set by Start; an empty list yields false.
        /// </summary>
        public bool ServicePasswordRequired()
        {
            var commandsMarkedWithLockProperty = FeaturesList.Where(x => x.FeatureInfo.Lock == ProtectionLock.SetLockContentUserA);

            return commandsMarkedWithLockProperty.Count() > 0;
        }

        /// <summary>
        /// Cleans up every carousel page before ending the operating-mode subscription and calling
        /// the base cleanup.
        /// </summary>
        public override Task Cleanup()
        {
            foreach (BaseFeatureViewModel viewModel in FeaturesViewModels)
            {
                viewModel.Cleanup();
            }
            UnsubscribeToMessages();
            return base.Cleanup();
        }

        /// <summary>
        /// Recomputes everything that depends on the visible page. Example: in advanced mode on
        /// AstroDimInformationViewModel, the bar value becomes 60, and with a non-dim, non-tuning
        /// feature the button follows that page's IsEditable.
        /// </summary>
        private void SetCurrentPage(int position)
        {
            SetMode();
            CurrentCarouselPage = FeaturesViewModels.ElementAt(position);
            // Watches the new page so that an OperatingModeEnum change on it updates the button at
            // once.
            CurrentCarouselPage.PropertyChanged -= OnCurrentCarouselPageOperatingModeEnumeChanged;
            CurrentCarouselPage.PropertyChanged += OnCurrentCarouselPageOperatingModeEnumeChanged;
            // AstroDimViewModel always shows the global parameter bar;
            // AstroDimInformationViewModel shows it only in advanced mode.
            if (
            CurrentCarouselPage is AstroDimViewModel
            || (IsAdvancedMode && CurrentCarouselPage is AstroDimInformationViewModel)
            )
            {
                IsGlobalParamBarVisible = 60; //60 it's the height of this satics components after that will appear like component animation.
            }
            else
            {
                IsGlobalParamBarVisible = 0;
            }
            Title = CurrentCarouselPage.Title;

            // For dim features the current page must be an AstroDimViewModel. Programming stays
            // disabled while its operating mode is UNKNOWN.
            if (SelectedFeature == FeatureType.DimFeature || SelectedFeature == FeatureType.DimFeatureC)
            {
                if (((AstroDimViewModel)CurrentCarouselPage).OperatingModeEnum == OperatingModeEnum.UNKNOWN)
                {
                    IsPartialProgramminBtnEnable = false;
                }
                else
                    IsPartialProgramminBtnEnable = true;
                
            }
            else if (SelectedFeature == FeatureType.TuningFactorFeature)
            {
                IsPartialProgramminBtnEnable = true;
            }
            else
                IsPartialProgramminBtnEnable = CurrentCarouselPage.IsEditable;
            ShowHideProgramButtonByMode();
        }

        /// <summary>
        /// Reacts only to OperatingModeEnum changes and, like SetCurrentPage, expects the current
        /// page to be an AstroDimViewModel.
        /// </summary>
        public void OnCurrentCarouselPageOperatingModeEnumeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OperatingModeEnum")
            {
                var item = ((AstroDimViewModel)CurrentCarouselPage).OperatingModeEnum;
                if (item == OperatingModeEnum.UNKNOWN)
                {
                    IsPartialProgramminBtnEnable = false;
                }
                else
                    IsPartialProgramminBtnEnable = true;
            }

        }

        /// <summary>
        /// Messenger counterpart of the page handler: the mode selected elsewhere enables the
        /// button unless it is UNKNOWN, and only for dim features.
        /// </summary>
        void OnChangeOperatingMode(SelectedOperatingModeEvent ev)
        {
            
            if (SelectedFeature == FeatureType.DimFeature || SelectedFeature == FeatureType.DimFeatureC)
            {
                if (ev.Mode == OperatingModeEnum.UNKNOWN)
                {
                    IsPartialProgramminBtnEnable = false;
                }
                else
                    IsPartialProgramminBtnEnable = true;
            }
            
        }

        /// <summary>
        /// Stores 0 in advanced mode and 50 in basic mode.
        /// </summary>
        private void ShowHideProgramButtonByMode()
        {
            if (IsAdvancedMode)
                _isProgramButtonVisible = 0;
            else
                _isProgramButtonVisible = 50;
        }

        private void SetMode()
        {
            // Equals on a null AppMode returns false, so a missing mode counts as basic.
            if (AppMode.Equals(FeaturesCarouselViewModel.T4TFAppMode.ADVANCED_MODE))
            {
                IsAdvancedMode = true;
            }
            else
            {
                IsAdvancedMode = false;
            }
        }

        public bool IsAdvancedMode { get => isAdvancedMode; set => isAdvancedMode = value; }



        #region Properties

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsPartialProgramminBtnEnable {
            get { return isPartialProgramminBtnEnable; }
            set { isPartialProgramminBtnEnable = value; RaisePropertyChanged(() => IsPartialProgramminBtnEnable);
            } }

        public FeatureType SelectedFeature { get => selectedFeature; set => selectedFeature = value; }
        public ObservableCollection<FeatureInfoButton> FeaturesList { get => featuresList; set => featuresList = value; }

        /// <summary>
        /// SelectedPosition arrives as an object and must be an int; the new page then goes through
        /// the same refresh as the start page.
        /// </summary>
        private void OnPositionChanged(SelectedPositionChangedEventArgs pos)
        {
            SetCurrentPage((int)pos.SelectedPosition);
        }

        public FeaturesTemplateSelector FeaturesTemplateSelector
        {
            get { return featuresTemplateSelector; }
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the page reference changes.
        /// </summary>
        public BaseFeatureViewModel CurrentCarouselPage
        {
            get { return _currentPage; }
            set { SetProperty(ref _currentPage, value); }
        }

        public int Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }

        public int IsGlobalParamBarVisible
        {
            get { return _isGlobalParamBarVisible; }
            set { SetProperty(ref _isGlobalParamBarVisible, value); }
        }

        public int IsProgramButtonVisible
        {
            get { return _isProgramButtonVisible; }
            set { SetProperty(ref _isProgramButtonVisible, value); }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Pages in carousel order, taken from the start parameter; positions from the carousel
        /// index into this collection.
        /// </summary>
        public MvxObservableCollection<BaseFeatureViewModel> FeaturesViewModels { get; private set; }
        public IMvxCommand PartialProgramingCommand { get; private set; }

        #endregion

        #region EventHandler

        /// <summary>
        /// Bound by the view to the carousel's position change, and set to OnPositionChanged in the
        /// constructor.
        /// </summary>
        public System.Windows.Input.ICommand PositionSelectedCommand { get; set; }

        #endregion

        #region Features Header

        /// <summary>
        /// Rebuilt by InitHeadersType at the end of Start.
        /// </summary>
        public IList<HeaderCarouselObject> Headers { get; set; }

        #endregion
    }

}
