/*
 * Writes a stored production configuration to a lighting driver over NFC. Resumed loads the
 * configuration named by the navigation parameter, selects it in the configuration service, picks
 * a picture and starts a background upload of programming data. The program command checks the NFC
 * adapter, may show the positioning guide, and then opens the write popup with ProgramEcg as its
 * action. ProgramEcg reads the device, chooses cloud family properties or local ones, sets the
 * master and service passwords along one of several paths, and programs the properties. Suspended
 * resets the configuration, so ProgramEcg depends on Resumed having selected one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Platform;
using MvvmCross.Plugin.Messenger;
using Syrovio.T4TField.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.FileService.Contracts;
using Syrovio.TFTBackend.GtinService.DataModel;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.Nfc2;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.RestService.Contracts;
using Syrovio.TFTBackend.Utils;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Syrovio.T4TField.Utils.DeviceOrientationService;
using IConfiguration = Syrovio.TFTBackend.ConfigurationService.Contracts.IConfiguration;

namespace Syrovio.T4TField.ViewModels
{
    public class OsrtupProgrammingViewModel : ConnectionBaseViewModel
    {
        private readonly IPersistenceService _persistenceService;
        private readonly IConfigurationService _configurationService;
        private readonly IKeyService _keyService;
        private readonly IUserDialogs _userDialogs;
        private readonly ISettings _settings;
        private readonly IFileService _fileService;
        private readonly IConfigurationDataStore _configurationDataStore;
        private readonly IProgrammingService _programmingService;
        private IRestService _restService;

        private String _productionFileName;
        /// <summary>
        /// Bound file name of the production configuration, set from the navigation parameter in
        /// Resumed.
        /// </summary>
        public String ProductionFileName
        {
            get { return _productionFileName; }
            set
            {
                _productionFileName = value;
                RaisePropertyChanged(nameof(ProductionFileName));
            }
        }

        private ImageSource ecgImageSource;


        /// <summary>
        /// Picture for the selected configuration. Resumed sets it from a stored PNG when a stored
        /// configuration has the same GTIN, and otherwise from the configuration's own picture
        /// bytes.
        /// </summary>
        public ImageSource ECGImageSource
        {
            get { return ecgImageSource; }
            set
            {
                ecgImageSource = value;
                RaisePropertyChanged(nameof(ECGImageSource));
            }
        }

        public ICommand ProgrammCommand { get; set; }

        public OsrtupProgrammingViewModel(ISettings settings, IPersistenceService persistenceService, IConfigurationService configurationService, IKeyService keyService, IUserDialogs dialogs, IRestService restService, IFileService fileService, IConfigurationDataStore configurationDataStore, IProgrammingService programmingService)
        {
            Title = AppResources.F_Navigation_OstrupProgramming;
            _persistenceService = persistenceService;
            _configurationService = configurationService;
            _keyService = keyService;
            _userDialogs = dialogs;
            _settings = settings;
            _restService = restService;
            _fileService = fileService;
            _configurationDataStore = configurationDataStore;
            _programmingService = programmingService;


            ProgrammCommand = new MvxCommand(async () => await OnProgrammCommandAsync());
        }

        /// <summary>
        /// Nothing is shown or written when the adapter is not ready; the user only gets the
        /// adapter-disabled alert.
        /// </summary>
        private async Task OnProgrammCommandAsync()
        {

            if (CheckIfAdapterIsReady())
            {
                await ShowPositionGuidePopup();

            }
            else
            {
                await _userDialogs.AlertAsync(GetAdapterDisabledMessage());
            }
        }

        /// <summary>
        /// If the guide has not been turned off, ProgramEcgPopup is handed to the guide as its
        /// Action, and the guide invokes it after its confirm button. Otherwise the write popup
        /// opens directly.
        /// </summary>
        private async Task ShowPositionGuidePopup()
        {
            var isPositionGuidePopupShown = settings.GetValueOrDefault(PositioningGuideViewModel.IsPositioningGuidePopupShown, false);
            if (!isPositionGuidePopupShown)
            {
                await this.ShowViewModel<PositioningGuideViewModel>(new PositioningGuideViewModel.BTGuidePopupParameter(true) { Action = ProgramEcgPopup });
            }
            else
            {
                await ProgramEcgPopup();
            }
        }

        /// <summary>
        /// ProgramEcg is passed as the write action, so the ProgrammingViewModel popup decides when
        /// it runs and supplies its programming service and cancellation token.
        /// </summary>
        private async Task ProgramEcgPopup()
        {
            this.MyShowViewModel<ProgrammingViewModel>(RequestType.Popup,
            new ProgrammingViewModel.ProgrammingParameter(true)
            {
                Title = AppResources.F_ProgrammingViewWritingPopupTitle,
                ProgrammingAction = ProgramEcg,
                ProgrammingType = ProgrammingType.Write,
                TextDialogAfterAction = AppResources.F_DialogProgrammingSuccessfulText
            });
        }



        /// <summary>
        /// Returns false only when the device read gives an invalid selector. Every path that
        /// writes returns true, and the remaining cases throw: OperationFailedException -11 for a
        /// missing configuration, -10 for rejected unlock options, and DeviceNotSupportedException
        /// -11 when no family data is available.
        /// </summary>
        private async Task<bool> ProgramEcg(BaseViewModel owner, IProgrammingService programmingService, System.Threading.CancellationToken cancellationToken)
        {
            Logger.Trace($"OsrtupProgrammingViewModel.ProgrammEcg reading ECG ...");

            var selector = programmingService.ReadDevice(cancellationToken);
            bool PwmCorrupted = false;
            // The CRC check runs before the selector validity test, and only for PWM
            // configurations. Its result later lets a driver whose rework key is rejected be
            // programmed as if it had no master password.
            if (_keyService.IsPWMConfig())
            {
                PwmCorrupted = IsCrcCorrupted(selector, programmingService);
            }


            if (selector.IsValid)
            {
                Logger.Trace($"OsrtupProgrammingViewModel.ProgrammEcg reading ECG done Selector = {selector}");

                var configuration = _configurationService.GetCurrentConfiguration();
                if (configuration != null)
                {
                    List<EcgProperty> familyProperties = null;
                    var internetAccess = Connectivity.NetworkAccess;
                    List<EcgProperty> properties;
                    IEnumerable<EcgProperty> pw;
                    //Before programming family check whether the current online file differs from the Ostrud file
                    if (!selector.EqualsWithoutHwVersion(configuration.Selector)  && internetAccess == NetworkAccess.Internet)
                    {
                        // The cloud family path is taken only when the device selector differs
                        // from the stored configuration's, ignoring hardware version, and there is
                        // internet access. A device matching the stored selector always uses local
                        // properties.
                        List<string> gtinFwHw = programmingService.RetrieveGtinFwHw();
                        try
                        {
                            // The stored configuration file is copied into memory and posted
                            // together with the first three entries of RetrieveGtinFwHw, in order.
                            // Fewer than three entries make ElementAt throw inside the try block,
                            // which leaves familyProperties null.
                            var memory = new MemoryStream();
                            var filepath = Path.Combine(Syrovio.TFTBackend.ImportService.ImportService.InternalStoragePath, configuration.FileName);
                            using (var fileStream = File.OpenRead(filepath))
                                fileStream.CopyTo(memory);

                            // .Result blocks until the cloud responds. Any exception, including
                            // one from a missing response, is logged and swallowed, so failure
                            // shows only as familyProperties staying null.
                            familyProperties = _restService.PostAsyncProgrammingFamilyData(memory, gtinFwHw.ElementAt(0), gtinFwHw.ElementAt(1), gtinFwHw.ElementAt(2), AppResources.F_WaitingCloudResponse, AppResources.F_Error_FamilyProgramming).Result.PropertyDictonary.Values.ToList();
                        }
                        catch (Exception e)
                        {
                            Logger.TaggedException("Error in OsrtupProgrammingViewModel.ProgramEcg  with _restService.PostAsyncProgrammingFamilyData " + e.Message, "", e);
                        }

                        var localProperties = _configurationService.GetConfigurationProperties().ToList();

                        // Without family data, a device whose selector still differs from the
                        // configuration is rejected with code -11, and the message includes the
                        // configuration's GTIN and FW major.
                        if (familyProperties == null)
                        {
                            if(!selector.EqualsWithoutHwVersion(configuration.Selector))
                            {
                                throw new DeviceNotSupportedException(AppResources.ErrorDeviceNotSupported+"\n" + $"GTIN: {configuration.Gtin.GtinValue} " + "FW: "+ configuration.FW_Major, -11);
                            }
                            properties = localProperties;
                        }
                        else
                        {
                            properties = familyProperties;
                        }
                        // Password properties are always taken from the local configuration, even
                        // when family properties will be written, and handed to GetPropertyValues.
                        pw = localProperties.Where(p => p.PropertyName == "BIO-0:MasterPwd" || p.PropertyName == "MSK-0:MasterPwd" || p.PropertyName == "PwmConfig-0:MasterPwd" || p.PropertyName == "Pwd1-1:EncryptedPassword" || p.PropertyName == "Pwd1-1:Password");
                        programmingService.GetPropertyValues(pw);
                    }
                    else
                    {
                        properties = _configurationService.GetConfigurationProperties().ToList();
                        pw = properties.Where(p => p.PropertyName == "BIO-0:MasterPwd" || p.PropertyName == "MSK-0:MasterPwd" || p.PropertyName == "PwmConfig-0:MasterPwd" || p.PropertyName == "Pwd1-1:EncryptedPassword" || p.PropertyName == "Pwd1-1:Password");
                        programmingService.GetPropertyValues(pw);
                    }

                    // Monitoring data properties are stripped from whichever list was chosen
                    // before anything is written. This uses the injected service, not the
                    // parameter.
                    _programmingService.RemoveMonitoringDataProperties(properties);
                    // NFC3 configurations are written directly, with no master or service password
                    // handling.
                    if (configuration.InterfaceTypes.Contains("NFC3"))
                    {
                        programmingService.ProgramConfiguration(properties, "osrtupImport");

                        return await Task<bool>.FromResult(true);
                    }

                    // A device without a master password is treated as having old password 0. Each
                    // password call uses its family variant only when cloud family properties were
                    // obtained.
                    if (!_keyService.HasMasterPassword()) // device has no password
                    {
                        if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                        {
                            _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                        }
                        else
                        {
                            _keyService.ManageMasterPasswordForDeviceProgramming(0, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                        }

                        if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                        {


                            // Service password value comes from the first matching
                            // service-password property, or 0 when there is none.
                            _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                        }
                        else
                        {
                            _keyService.ManageServicePasswordForDeviceProgramming(GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                        }
                        programmingService.ProgramConfiguration(properties, "osrtupImport");

                        return await Task<bool>.FromResult(true);
                    }

                    // Unlocking needs the configuration's rework key. It is validated as an OEM
                    // key when InterfaceTypes contains "NFC", and as the current master password
                    // otherwise.
                    if (configuration.UnlockDriver)
                    {
                        var reworkpassword = configuration.InterfaceTypes.Contains("NFC") ? _keyService.ValidateOemKeyPassword(configuration.ReworkKey) : _keyService.ValidateMasterPassword(configuration.ReworkKey);
                        if (reworkpassword)
                        {
                            if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                            {
                                // A validated key lets the configured old master password be
                                // replaced by the new one.
                                _keyService.ManageMasterPasswordForDeviceFamilyProgramming(configuration.OldMasterPassword, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                            }
                            else
                            {
                                _keyService.ManageMasterPasswordForDeviceProgramming(configuration.OldMasterPassword, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                            }
                            if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                            {
                                _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                            }
                            else
                            {
                                _keyService.ManageServicePasswordForDeviceProgramming(GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                            }
                            programmingService.ProgramConfiguration(properties, "osrtupImport");

                            return await Task<bool>.FromResult(true);
                        }
                        else
                        {
                            // A rejected key is still accepted when the PWM memory bank CRC is
                            // corrupted; the device is then reset as if it had no master password.
                            // Otherwise -10 is thrown.
                            if (_keyService.IsPWMConfig() && PwmCorrupted)
                            {
                                if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                                {
                                    _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                                }
                                else
                                {
                                    _keyService.ManageMasterPasswordForDeviceProgramming(0, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                                }
                                if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                                {


                                    _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                                }
                                else
                                {
                                    _keyService.ManageServicePasswordForDeviceProgramming(GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                                }
                                programmingService.ProgramConfiguration(properties, "osrtupImport");
                                return await Task<bool>.FromResult(true);
                            }

                            throw new OperationFailedException("ProgrammEcg: Master password are not the same as in the device!", -10);
                        }
                    }
                    else if (_keyService.IsPWMConfig() && PwmCorrupted)
                    {
                        // Without the unlock option, only a corrupted PWM CRC allows programming a
                        // password-protected device, using old password 0.
                        if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                        {
                            _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, configuration.NewMasterPassword, properties, programmingService.GetNfcTagType());
                        }
                        else
                        {
                            _keyService.ManageMasterPasswordForDeviceProgramming(0, configuration.NewMasterPassword, programmingService.GetNfcTagType());
                        }
                        if (internetAccess == NetworkAccess.Internet && familyProperties != null)
                        {


                            _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(properties), properties, programmingService.GetNfcTagType());
                        }
                        else
                        {
                            _keyService.ManageServicePasswordForDeviceProgramming(GetServicePasswordDecryptedBytes(properties), programmingService.GetNfcTagType());
                        }
                        programmingService.ProgramConfiguration(properties, "osrtupImport");
                        return await Task<bool>.FromResult(true);
                    }
                    throw new OperationFailedException("ProgrammEcg: Programming options does not allow to unlock the driver!", -10);
                }
                throw new OperationFailedException("ProgrammEcg: Device is not supported!", -11);
            }
            Logger.Trace($"OsrtupProgrammingViewModel.ProgrammEcg reading ECG failed");

            return await Task<bool>.FromResult(false);
        }

        /// <summary>
        /// Searches for the first property named MSK-0:ServicePwd, PwmConfig-0:ServicePwd or
        /// Pwd2-1:Password and returns its IntValue as uint. It returns 0 when none exists, and a
        /// negative value makes Convert.ToUInt32 throw OverflowException.
        /// </summary>
        private uint GetServicePasswordDecryptedBytes(List<EcgProperty> properties)
        {
            var servicePasswordProperty = properties.Where(p =>
                p.PropertyName == "MSK-0:ServicePwd" || p.PropertyName == "PwmConfig-0:ServicePwd" ||
                p.PropertyName == "Pwd2-1:Password").FirstOrDefault();

            if (servicePasswordProperty == null)
            {
                return 0;
            }
            return Convert.ToUInt32(servicePasswordProperty.IntValue);
        }


        /// <summary>
        /// Does nothing unless the parameter is an OsrtupProgrammingParameter with non-null Info.
        /// </summary>
        public override async void Resumed()
        {
            base.Resumed();
            var ecgdeviceinfo = (ClassParameter as OsrtupProgrammingParameter)?.Info;
            if (ecgdeviceinfo != null)
            {
                ProductionFileName = ecgdeviceinfo.FileName;
                var ecg = _persistenceService.GetDeviceConfiguration(ecgdeviceinfo);
                _configurationService.SelectConfiguration(ecg);
                var configuration = _configurationService.GetCurrentConfiguration();
                int indexFound = -1;
                ECGImageSource = null;
                // Stored configurations are matched by comparing GTIN strings. When no match
                // exists, FirstOrDefault returns null and reading .Id throws, which the catch
                // turns into -1.
                List<EcgDeviceInfo> OsrtudStoredList = await _configurationDataStore.LoadAllOstrudConfigurations();
                if (OsrtudStoredList.Count != 0)
                {
                    try
                    {
                        indexFound = OsrtudStoredList.FirstOrDefault(s => s.Gtin.ToString() == ecgdeviceinfo.Gtin.ToString()).Id;
                    }
                    catch (Exception)
                    {
                        indexFound = -1;
                    }
                    // The matched entry's Id selects the stored PNG file name. For example, Id 3
                    // reads GetFileName(3, "png").
                    if (indexFound != -1)
                        ECGImageSource = ImageSource.FromStream(() => new MemoryStream(_fileService.ReadBinaryFile(_configurationDataStore.GetFileName(indexFound, "png"))));
                }

                // Falls back to the picture bytes of the loaded device configuration when no
                // stored match was found.
                if (ECGImageSource == null && indexFound == -1)
                {
                    ECGImageSource = ImageSource.FromStream(() => new MemoryStream(ecg.ThePicture));
                }
                // Upload is started without awaiting, tagged "osrtupImport", so its failures do
                // not reach this method.
                Task.Factory.StartNew(() => _restService.UploadProgrammingData(_configurationService.GetCurrentConfiguration(), null, "osrtupImport"));

            }



        }

        /// <summary>
        /// Looks up the device by selector and loads its serial-number configuration to find the
        /// memory bank holding PwmConfig-0:MasterPwd. It then checks that bank's CRC on a tag copy
        /// made without CRC. An unknown device returns false, and a configuration lacking that
        /// property makes First throw InvalidOperationException.
        /// </summary>
        public bool IsCrcCorrupted(EcgSelector selector, IProgrammingService programmingService)
        {
            var deviceInfo = _persistenceService.SelectDevice(selector).Result;
            if (deviceInfo != null)
            {
                var tuple = _persistenceService.GetDeviceConfiguration(deviceInfo);
                var configurationForSerialNumber = _configurationService.SelectConfigurationForSerialNumber(tuple);
                List<EcgProperty> originalProperties = _configurationService.GetConfigurationPropertyForSerialNumber(configurationForSerialNumber).ToList();

                var pwmMemoryBank = originalProperties.First(prop => prop.PropertyName == "PwmConfig-0:MasterPwd").Allocation.MemoryBank;

                Nfc2Tag tag = programmingService.CopyDeviceWithoutCRC();
                
                if (!tag.MemoryBanks[pwmMemoryBank].CrcIsCorrect)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clearing the selected configuration means ProgramEcg fails with -11 until Resumed
        /// selects one again.
        /// </summary>
        public override void Suspended()
        {
            base.Suspended();
            Logger.Trace($"OsrtupProgrammingViewModel.Suspended");
            _configurationService.ResetConfiguration();
        }

        /// <summary>
        /// Navigation parameter carrying the device info that Resumed uses to load and select the
        /// configuration.
        /// </summary>
        public class OsrtupProgrammingParameter : BaseViewModelParameter
        {
            public OsrtupProgrammingParameter(bool isModal, EcgDeviceInfo info) : base(isModal)
            {
                Info = info;
            }
            public EcgDeviceInfo Info { get; }
        }
    }
}
