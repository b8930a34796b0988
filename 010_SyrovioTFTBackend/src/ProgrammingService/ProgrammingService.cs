/*
 * Reads an NFC-tagged lighting driver through the shared reader, maps its configuration properties
 * to and from the tag image, and writes changed data back. It handles three tag generations and
 * picks one by the reader's current tag type. ReadDevice fills one cached tag per generation.
 * Property reads, configuration programming, copy, same-device checks and RetrieveGtinFwHw all
 * work on that cache, so ReadDevice must run first. Paste reads a fresh destination, compares
 * identity and passwords, and either copies memory banks or falls back to family programming with
 * a backend-supplied variant. Every write reports "0" or "1" to the REST service on a background
 * task.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.CryptographyService.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.KeyService;
using Syrovio.TFTBackend.KeyService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc1.Tag.Operations;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc2.Tag.Operations;
using Syrovio.TFTBackend.Nfc2.Tag.Services;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.Nfc3.Tag.Operations;
using Syrovio.TFTBackend.Nfc3.Tag.Services;
using Syrovio.TFTBackend.Nfc3.Tag.Services.Contracts;
using Syrovio.TFTBackend.Nfc3.TagStructures;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using Syrovio.TFTBackend.ProgrammingService.Contracts;
using Syrovio.TFTBackend.RestService.Contracts;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Syrovio.TFTBackend.Nfc1.TagStructures;

namespace Syrovio.TFTBackend.ProgrammingService
{
    /// <summary>
    /// One instance keeps the last tag read for each generation. Every public operation switches on
    /// _reader.NfcTagType at call time, so the reader's type must still match the generation that
    /// was read when later calls run. Otherwise a method works on a cache that was never filled.
    /// </summary>
    public class ProgrammingService : IProgrammingService, INotifyPropertyChanged
    {
        /// <summary>
        /// Carries integer progress values (5, 10, 15, 20, 30, 50 in this class). It is handed into
        /// every tag-operations object so lower layers raise it too. Several methods call Invoke on
        /// it directly rather than through a null check, so a subscriber must be attached before
        /// they run.
        /// </summary>
        public event EventHandler<int> ProgressChange;
        /// <summary>
        /// Raised only by the OsrturStreamBase64 setter, which runs after every successful device
        /// read.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private IMvxMessenger _messenger;

        /// <summary>
        /// Cached tag images filled by ReadDevice and reused by later property reads, edits, copies
        /// and same-device checks. Each generation has its own instance, and only the one matching
        /// the reader's current tag type holds meaningful data at a time.
        /// </summary>
        private Nfc1Tag _nfc1Tag = new Nfc1Tag();
        private Nfc2Tag _nfc2Tag = new Nfc2Tag();
        private Nfc3Tag _nfc3Tag = new Nfc3Tag();

        private INfcReader _reader;
        private IRestService _restService;

        private readonly ISettings _settings;
        private readonly IConfigurationService _configurationService;
        private readonly IConfigurationDataStore _configurationDataStore;
        private readonly IPersistenceService _persistenceService;
        private readonly IKeyService _keyService;
        private readonly ICryptographyService _cryptographyService;
        /// <summary>
        /// Rebuilt from the NFC2 cache after each NFC2 read that passes validation in ReadDevice. A
        /// failed read leaves the earlier mapping untouched.
        /// </summary>
        private MemoryBankIdToIndexMapping _memoryBankMapping = new MemoryBankIdToIndexMapping();
        private string osrturStreamBase64;

        /// <summary>
        /// Consulted by IsMemoryBankCopyPossible against each source TOC entry's MpcId cast to
        /// byte. A bank whose id is listed is never copied during a paste.
        /// </summary>
        private readonly byte[] _banksIdToExclude = new byte[]
        {
            0, 20, 28, 29, 254, 255 //TocEntries for remaining programming time and acceptance date as well as invalid entries
        };


        /// <summary>
        /// Only stores the injected services. No tag is touched until ReadDevice or one of the
        /// paste methods talks to the reader.
        /// </summary>
        public ProgrammingService(IMvxMessenger messenger, INfcReader reader, IRestService restService, ISettings settings, 
                                    IConfigurationService configurationService, IConfigurationDataStore configurationDataStore, 
                                    IPersistenceService persistenceService, IKeyService keyService, ICryptographyService cryptographyService)
        {
            Logger.Trace("ProgrammingService constructor");

            _messenger = messenger;
            _reader = reader;
            _restService = restService;
            _settings = settings;
            _configurationService = configurationService;
            _configurationDataStore = configurationDataStore;
            _persistenceService = persistenceService;
            _keyService = keyService;
            _cryptographyService = cryptographyService;
        }

        /// <summary>
        /// Reads the whole tag of the reader's current generation into the matching cache and
        /// returns its GTIN, firmware major and hardware major as an EcgSelector. ckeckCRC only
        /// controls the NFC2 memory-bank CRC checks; the NFC2 header checks always run. NFC2 and
        /// NFC3 failures return an empty selector. An NFC1 failure is only logged and still returns
        /// whatever identification registers were read. The osrtur stream is regenerated only after
        /// a successful read.
        /// </summary>
        public EcgSelector ReadDevice(CancellationToken cancellationToken, bool ckeckCRC = true)
        {
            Logger.Trace("ProgrammingService reading device");
            bool result;
            
            switch (_reader.NfcTagType)
            {
                case NfcTagType.NFC1:

                    // NFC1 operations also get the configuration and persistence services. The tag
                    // read here is not passed through IsTagValid; only the read result decides.
                    TagOperationsNfc1 tagOperationsNfc1 = new TagOperationsNfc1(_reader, ProgressChange, _configurationService, _persistenceService);
                    result = tagOperationsNfc1.ReadTag(_nfc1Tag, cancellationToken);

                    if (!result)
                    {
                        Logger.Error("ProgrammingService reading device failed");
                        return new EcgSelector(_nfc1Tag.DeviceIdentificationRegistersNfc1.Gtin,
                                                _nfc1Tag.DeviceIdentificationRegistersNfc1.FwMajorVersion,
                                                _nfc1Tag.DeviceIdentificationRegistersNfc1.HwMajorVersion);
                    }

                    GenerateOsrturForTestAutomation(_nfc1Tag, null, null);
                    return new EcgSelector(_nfc1Tag.DeviceIdentificationRegistersNfc1.Gtin,
                                            _nfc1Tag.DeviceIdentificationRegistersNfc1.FwMajorVersion,
                                            _nfc1Tag.DeviceIdentificationRegistersNfc1.HwMajorVersion);
                case NfcTagType.NFC2:
                    TagOperations tagOperations = new TagOperations(_reader, ProgressChange);
                    result = tagOperations.ReadTag(_nfc2Tag, cancellationToken);

                    // Short-circuit order means IsTagValid runs only after a successful read. It
                    // checks the identification, TOC, status and control CRCs. With ckeckCRC true,
                    // it throws OperationFailedException -14 on the first bad feature memory-bank
                    // CRC instead of returning false.
                    if (!result || !IsTagValid(_nfc2Tag, ckeckCRC))
                    {

                        Logger.Error("ProgrammingService reading device failed");
                        return new EcgSelector();
                    }

                    // The mapping is built only from a tag that passed validation.
                    _memoryBankMapping.CreateMapping(_nfc2Tag);

                    //generate and encode osrtur for testautomation
                    GenerateOsrturForTestAutomation(null, _nfc2Tag, null);

                    return new EcgSelector(_nfc2Tag.DeviceIdentificationRegisters.Gtin,
                                              _nfc2Tag.DeviceIdentificationRegisters.FwMajorVersion,
                                              _nfc2Tag.DeviceIdentificationRegisters.HwMajorVersion);
                case NfcTagType.NFC3:

                    // NFC3 access needs a password generator built on the cryptography service. A
                    // new one is created for every NFC3 operation in this class rather than kept
                    // in a field.
                    IPasswordGeneratingServiceNfc3 passwordGeneratingServiceNfc3 = new PasswordGeneratingServiceNfc3(_cryptographyService);
                    TagOperationsNfc3 tagOperationsNfc3 = new TagOperationsNfc3(_reader, passwordGeneratingServiceNfc3, ProgressChange);
                    result = tagOperationsNfc3.ReadTag(_nfc3Tag, cancellationToken);

                    if (!result)
                    {
                        Logger.Error("ProgrammingService reading device failed");
                        return new EcgSelector();
                    }

                    GenerateOsrturForTestAutomation(null, null, _nfc3Tag);
                    // The NFC3 content values are cast to the selector's long GTIN and byte
                    // firmware and hardware parameters.
                    return new EcgSelector((long)_nfc3Tag.TagContent.Gtin.Value, (byte)_nfc3Tag.TagContent.FW.Value, (byte)_nfc3Tag.TagContent.HW.Value);

                default: return new EcgSelector(); //should not happen
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged, so bound
        /// views refresh after each read.
        /// </summary>
        public string OsrturStreamBase64
        {
            get { return osrturStreamBase64; }
            set {
                    osrturStreamBase64 = value;
                    PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("OsrturStreamBase64"));
                }
        }
        /// <summary>
        /// Returns the last Base64 stream stored by GenerateOsrturForTestAutomation or assigned
        /// through the property, or null before either has happened.
        /// </summary>
        public string ReturnOsrturStreamBase64()
        {
            return OsrturStreamBase64;
        }
        /// <summary>
        /// Every caller in this class passes exactly one non-null tag, matching the generation just
        /// read. The parameters shadow the cached fields of the same name. The loader serialises
        /// that tag into a memory stream, its bytes become a Base64 string, and the property setter
        /// then notifies listeners.
        /// </summary>
        public void GenerateOsrturForTestAutomation(Nfc1Tag _nfc1Tag, Nfc2Tag _nfc2Tag, Nfc3Tag nfc3Tag)
        {
            var deviceDescriptionFile = new ConfigurationService.DeviceDescriptionFileLoader();
            var memoryOsrturStream = deviceDescriptionFile.GenerateOsrturFromTag(_nfc1Tag, _nfc2Tag, nfc3Tag);
            var byteoutPutForOstrur = memoryOsrturStream.ToArray();
            var base64StringOstrurStream = Convert.ToBase64String(byteoutPutForOstrur);

            OsrturStreamBase64 = base64StringOstrurStream;
        }

        /// <summary>
        /// Returns three strings in fixed order, GTIN then firmware major then hardware major, from
        /// the cached tag of the current type, for example [gtin, "2", "1"]. An unrecognised tag
        /// type gives an empty list. The values reflect the last ReadDevice, not a fresh read of
        /// the tag now on the reader.
        /// </summary>
        public List<string> RetrieveGtinFwHw()
        {
            List<string> gtinFwHw = new List<string>();
            switch (_reader.NfcTagType)
            {
                case NfcTagType.NFC1:
                    gtinFwHw.Add(_nfc1Tag.DeviceIdentificationRegistersNfc1.Gtin.ToString());
                    gtinFwHw.Add(_nfc1Tag.DeviceIdentificationRegistersNfc1.FwMajorVersion.ToString());
                    gtinFwHw.Add(_nfc1Tag.DeviceIdentificationRegistersNfc1.HwMajorVersion.ToString());
                    break;
                case NfcTagType.NFC2:
                    gtinFwHw.Add(_nfc2Tag.DeviceIdentificationRegisters.Gtin.ToString());
                    gtinFwHw.Add(_nfc2Tag.DeviceIdentificationRegisters.FwMajorVersion.ToString());
                    gtinFwHw.Add(_nfc2Tag.DeviceIdentificationRegisters.HwMajorVersion.ToString());
                    break;
                case NfcTagType.NFC3:

                    gtinFwHw.Add(_nfc3Tag.TagContent.Gtin.Value.ToString());
                    gtinFwHw.Add(_nfc3Tag.TagContent.FW.Value.ToString());
                    gtinFwHw.Add(_nfc3Tag.TagContent.HW.Value.ToString());
                    break;
                default: return new List<string>(); //should not happen
            }

            return gtinFwHw;

        }

        /// <summary>
        /// The memory banks of the NFC2 tag read last, each with its content id, for the monitoring-data report. Other
        /// tag types have none.
        /// </summary>
        public List<MemoryBank> GetReportMonitoringBankData()
        {
            return _reader.NfcTagType == NfcTagType.NFC2 && _nfc2Tag.MemoryBanks != null ? _nfc2Tag.MemoryBanks : new List<MemoryBank>();
        }

        /// <summary>
        /// NFC1 validity rests on the single CRC flag of the tag. This overload is used only by
        /// CopyNFC1Device.
        /// </summary>
        private bool IsTagValid(Nfc1Tag tag) 
        {
            if (!tag.CrcIsCorrect)
            {
                Logger.Error("IsTagValid: CRC Error");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the four header blocks in order and returns false at the first bad CRC, logging
        /// which block failed. The memory banks are examined only when all four pass. The banks
        /// holding the properties named in PropertyFeatureToCheck are resolved through persistence
        /// and configuration. With checkCRC true, a bad CRC in one of them throws rather than
        /// returning false.
        /// </summary>
        private bool IsTagValid(Nfc2Tag tag, bool checkCRC = true) 
        {
            if (!tag.DeviceIdentificationRegisters.CrcIsCorrect)
            {
                Logger.Error("IsTagValid: DeviceIdentificationRegisters CRC Error");
                return false;
            } 
            else if (!tag.TableOfContent.CrcIsCorrect)
            {
                Logger.Error("IsTagValid: TableOfContent CRC Error");
                return false;
            }
            else if (!tag.StatusRegister.CrcIsCorrect)
            {
                Logger.Error("IsTagValid: StatusRegister CRC Error");
                return false;
            }
            else if (!tag.ControlRegister.CrcIsCorrect)
            {
                Logger.Error("IsTagValid: ControlRegister CRC Error");
                return false;
            }
            else
            {
                List<int> memoryBankToCheck = GetMemoryBankToCheck(tag);

                if (checkCRC)
                {
                    foreach (int index in memoryBankToCheck)
                    {
                        if (!tag.MemoryBanks[index].CrcIsCorrect)
                            {
                                Logger.Error(string.Format("IsTagValid: Memorybank[{0}] CRC Error", index));
                                // The -14 code lets callers tell a memory-bank CRC failure apart
                                // from header failures, which come back as false.
                                throw new OperationFailedException("CRC Error in memoryBanks", -14);
                            }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// An NFC3 tag counts as valid when the tag data read holds every content field. An empty
        /// content collection is therefore valid.
        /// </summary>
        private bool IsTagValid(Nfc3Tag tag)
        {
            foreach (var content in tag.TagContent.Content)
            {
                if (content.Value == null || content.Value.OffsetInBytes + (content.Value.LengthInBits + 7) / 8 > tag.TagContent.StoredTagData.Count)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Get the NFC tag type.
        /// </summary>
        /// <returns>the type of the tag</returns>
        public NfcTagType GetNfcTagType()
        {
            return _reader.NfcTagType;
        }

        /// <summary>
        /// Gets a value indicating if a nfc3 tag is connected (for UI rendering)
        /// </summary>
        /// <returns></returns>
        public bool IsNFC3()
        {
            return _reader.NfcTagType == NfcTagType.NFC3;
        }

        /// <summary>
        /// Fills each property's ProgrammingValue from the cached tag of the current type.
        /// Properties without an allocation keep their value, and an unrecognised tag type changes
        /// nothing. The properties-read event is published once after the loop, even for an empty
        /// sequence.
        /// </summary>
        public void GetPropertyValues(IEnumerable<EcgProperty> properties)
        {
            foreach (EcgProperty property in properties)
            {
                switch (_reader.NfcTagType)
                {
                    case NfcTagType.NFC1:
                        ReadNfc1Property(property);
                        break;
                    case NfcTagType.NFC2:
                        ReadProperty(property);
                        break;
                    case NfcTagType.NFC3:
                        ReadNfc3Property(property);
                        break;
                }
            }
            _messenger.Publish(new OnConfigurationPropertiesReadEvent(this));
        }

        /// <summary>
        /// Programm the device with the updated properties. Precondition is, that "ReadDevice()" method was called before.
        /// </summary>
        /// <returns></returns>
        public void ProgramConfiguration(IEnumerable<EcgProperty> properties, string type = "")
        {
            Logger.Trace("ProgrammingService.ProgramConfiguration start programming ...");

            // Applies the writable properties to the cached tag image, then writes it. For NFC2
            // only the banks whose IsModified flag is set after UpdateMemoryBanks are written;
            // NFC1 and NFC3 write their whole content. Both branches of the online setting program
            // the device. Being online only adds the optional "userEntries" upload and, for NFC1,
            // narrows the configuration dictionary first. writableProperties is a lazy query, so
            // each enumeration re-reads the ReadOnly flags.
            var writableProperties = FilterForWritableProperties(properties);

            // Capacity hint only. The list stays empty for NFC1 and NFC3, whose writers take no
            // bank list.
            var memoryBankIndices = new List<int>(10);

            switch (_reader.NfcTagType)
            {
                case NfcTagType.NFC1:
                    UpdateContentPropertiesValues(writableProperties);
                    break;
                case NfcTagType.NFC2:
                    UpdateMemoryBanks(writableProperties);
                    memoryBankIndices = GetMemoryBankIndices();
                    break;
                case NfcTagType.NFC3:
                    UpdateTagContent(writableProperties);
                    break;
            }

            // The NFC1 online branch below replaces this configuration object's PropertyDictonary
            // before writing.
            var configuration = _configurationService.GetCurrentConfiguration();

            if (type == "userEntries")
            {
                if (_settings.GetValueOrDefault("IsOnlineServicesActive", false))
                {
                    // Fire-and-forget: the upload task is not awaited, so its outcome does not
                    // stop or delay the programming that follows.
                    Task.Factory.StartNew(() => _restService.UploadProgrammingData(configuration, writableProperties.ToList(), "userEntries"));
                }
            }

            if (_settings.GetValueOrDefault("IsOnlineServicesActive", false))
            {
                switch (_reader.NfcTagType)
                {
                    case NfcTagType.NFC1:
                        //check if configuration PropertyDictonary is the same as the programed ones
                        var configFromProgrammedProperties = new Dictionary<string, EcgProperty>();

                        // Iterates all passed properties, read-only ones included, and keeps those
                        // whose name already exists in the configuration. For example, passing A,
                        // B and X against a dictionary holding A, B and C yields {A, B}. Two input
                        // properties with the same name would make Dictionary.Add throw.
                        foreach (var property in properties)
                        {
                            if (configuration.PropertyDictonary.TryGetValue(property.PropertyName, out EcgProperty dictProperty))
                            {
                                configFromProgrammedProperties.Add(property.PropertyName, property);
                            }
                        }

                        configuration.PropertyDictonary = configFromProgrammedProperties;

                        // WriteTag receives the dictionary narrowed above. Hyphens are stripped
                        // from the tag serial before it is passed on.
                        ProgrammNfc1Device(_nfc1Tag, _nfc1Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC2:
                        // 10 is the progress value the bank programmer starts from for
                        // configuration writes.
                        ProgrammDevice(_nfc2Tag, memoryBankIndices, 10, _nfc2Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC3:
                        ProgrammNfc3Device(_nfc3Tag, _nfc3Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                }
            }
            else
            {
                switch (_reader.NfcTagType)
                {
                    case NfcTagType.NFC1:
                        ProgrammNfc1Device(_nfc1Tag, _nfc1Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC2:
                        ProgrammDevice(_nfc2Tag, memoryBankIndices, 10, _nfc2Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC3:
                        ProgrammNfc3Device(_nfc3Tag, _nfc3Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                }

            }
            Logger.Trace("ProgrammingService.ProgramConfiguration programming done.");
        }

        /// <summary>
        /// Programm the device with the updated properties. Precondition is, that "ReadDevice()" method was called before.
        /// </summary>
        /// <returns></returns>
        public void ProgramFamilyConfiguration(IEnumerable<EcgProperty> properties, string type = "",
                                                  Nfc1Tag nfc1Tag = null, Nfc2Tag nfc2Tag = null, Nfc3Tag nfc3Tag = null)
        {
            Logger.Trace("ProgrammingService.ProgramFamilyConfiguration start programming ...");

            // Family programming writes a backend-supplied variant onto the destination tag passed
            // in, not onto the cached tags. Each branch first reads that tag in full with the
            // default token, so the read cannot be cancelled. It then handles passwords through
            // the key service and applies the variant's properties. The common tail uploads the
            // data when online and writes the tag. The tag argument for the reader's current type
            // must be non-null.
            var writableProperties = FilterForWritableProperties(properties);

            var memoryBankIndices = new List<int>(10);

            // Fetched before the switch because the NFC1 branch replaces entries in this
            // configuration's dictionary.
            var configuration = _configurationService.GetCurrentConfiguration();

            switch (_reader.NfcTagType)
            {
                case NfcTagType.NFC1:

                    var readTagOperationsNfc1 = new TagOperationsNfc1(_reader, ProgressChange, _configurationService, _persistenceService);
                    readTagOperationsNfc1.ReadTag(nfc1Tag, default);

                    // A non-zero stored NFC1 password stops family programming with code -13
                    // before anything is written.
                    if (ReadMasterPassword(nfc1Tag) != 0)
                    {
                        throw new OperationFailedException("FamilyProgrammingDevice: Programming options does not allow to unlock the driver!", -13);
                    }

                    var masterPasswordNfc1 = ReadMasterPassword(nfc1Tag);

                    // A zero password stays 0; any other value goes through Pin.DecryptOemKey
                    // before it is handed to the key service.
                    var masterPasswordDecipheredUintNfc1 = masterPasswordNfc1 == 0 ? 0 : Pin.DecryptOemKey(masterPasswordNfc1);

                    // The variant must contain "Pwd1-1:Password". Its programming value is passed
                    // to the key service as a uint, alongside the current deciphered password.
                    var protectedPropertyNfc1 = writableProperties.Where(p => p.PropertyName == "Pwd1-1:Password").FirstOrDefault();

                    if (masterPasswordNfc1 == 0)
                    {
                        _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, (uint)protectedPropertyNfc1.Value.ProgrammingValue, writableProperties.ToList(), NfcTagType.NFC1);
                        // The service password comes from the first matching service-password
                        // property, or is 0 when the variant carries none.
                        _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(writableProperties.ToList()), writableProperties.ToList(), NfcTagType.NFC1);
                    }
                    else
                    {
                        _keyService.ManageMasterPasswordForDeviceFamilyProgramming(masterPasswordDecipheredUintNfc1, (uint)protectedPropertyNfc1.Value.ProgrammingValue, writableProperties.ToList(), NfcTagType.NFC1);
                        _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(writableProperties.ToList()), writableProperties.ToList(), NfcTagType.NFC1);
                    }

                    //now we need to flag each property like we read it from the device
                    foreach (EcgProperty property in writableProperties)
                    {
                        // Allocated properties are stored in the NFC1 tag's value table as longs,
                        // in the same form ReadDevice leaves them. Configuration entries with the
                        // same name are replaced by the variant's property objects. Names absent
                        // from the configuration are not added.
                        if (property.Allocation != null)
                        {
                            nfc1Tag.ContentPropertiesValues[property.PropertyName] = Convert.ToInt64(property.Value.IntValue);
                        }
                        if (configuration.PropertyDictonary.TryGetValue(property.PropertyName, out EcgProperty dictProperty))
                        {
                            configuration.PropertyDictonary[property.PropertyName] = property;
                        }
                    }

                    break;

                case NfcTagType.NFC2:

                    var readTagOperations = new TagOperations(_reader, ProgressChange);
                    readTagOperations.ReadTag(nfc2Tag, default);

                    // Zero means no master password. In that case the decrypted bytes come from
                    // BitConverter.GetBytes(0), which is four zero bytes, and the uint below is 0.
                    var masterPassword = ReadMasterPassword(nfc2Tag);

                    var masterPasswordDecryptedBytes = masterPassword == 0 ? BitConverter.GetBytes(masterPassword) : DecryptPasswordForCopy(masterPassword);

                    // DecryptPasswordForCopy already reversed its array. On little-endian hosts
                    // the first four bytes are reversed once more before BitConverter.ToUInt32
                    // reads them.
                    if (BitConverter.IsLittleEndian && masterPasswordDecryptedBytes != null)
                    {
                        Array.Reverse(masterPasswordDecryptedBytes, 0, 4);
                    }

                    var masterPasswordDeciphereduint = BitConverter.ToUInt32(masterPasswordDecryptedBytes, 0);

                    // Either the MSK or the PWM-config name can supply the master password
                    // property; the first match wins.
                    var protectedProperty = writableProperties.Where(p => p.PropertyName == "MSK-0:MasterPwd" || p.PropertyName == "PwmConfig-0:MasterPwd").FirstOrDefault();

                    if (masterPassword == 0)
                    {
                        _keyService.ManageMasterPasswordForDeviceFamilyProgramming(0, (uint)protectedProperty.Value.ProgrammingValue, writableProperties.ToList(), NfcTagType.NFC2);
                        _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(writableProperties.ToList()), writableProperties.ToList(), NfcTagType.NFC2);
                    }
                    else
                    {
                        _keyService.ManageMasterPasswordForDeviceFamilyProgramming(masterPasswordDeciphereduint, (uint)protectedProperty.Value.ProgrammingValue, writableProperties.ToList(), NfcTagType.NFC2);
                        _keyService.ManageServicePasswordForDeviceFamilyProgramming(GetServicePasswordDecryptedBytes(writableProperties.ToList()), writableProperties.ToList(), NfcTagType.NFC2);
                    }

                    // Each allocated property is encoded into the byte list taken from its bank. A
                    // true result, meaning at least one byte differed, marks that bank modified.
                    // Banks are indexed directly by Allocation.MemoryBank, so the read above must
                    // have filled MemoryBanks.
                    foreach (EcgProperty property in writableProperties)
                    {
                        if (property.Allocation != null)
                        {
                            MemoryBank memoryBank = nfc2Tag.MemoryBanks[property.Allocation.MemoryBank];
                            if (WritePropertyValue(property, memoryBank.Data.ToList()))
                                memoryBank.IsModified = true;
                        }
                    }

                    // Same rule as GetMemoryBankIndices, applied to the destination tag. For
                    // example, flags false, true, false, true give [1, 3], and only those banks
                    // are programmed.
                    var memoryBankIndicesList = new List<int>(10);
                    //Compute memory banks list to program from memorybank IsModified
                    for (var i = 0; i < nfc2Tag.MemoryBanks.Count; ++i)
                    {
                        if (nfc2Tag.MemoryBanks[i].IsModified) memoryBankIndicesList.Add(i);
                    }
                    memoryBankIndices = memoryBankIndicesList;

                    break;
                case NfcTagType.NFC3:

                    var passwordGeneratingServiceNfc3 = new PasswordGeneratingServiceNfc3(_cryptographyService);
                    var tagOperationsNfc3 = new TagOperationsNfc3(_reader, passwordGeneratingServiceNfc3, ProgressChange);
                    tagOperationsNfc3.ReadTag(nfc3Tag, default);

                    // Allocated properties are mapped by name to a content key and then to a
                    // TagField. Names missing from either map are skipped without error.
                    foreach (EcgProperty property in writableProperties)
                    {
                        if (property.Allocation != null)
                        {
                            if (nfc3Tag.TagContent.ContentNames.TryGetValue(property.PropertyName, out string contentField))
                            {
                                if (nfc3Tag.TagContent.Content.TryGetValue(contentField, out TagField tagField))
                                {
                                    tagField.Value = property.Value.IntValue;
                                }
                            }
                        } 
                    }

                    break;
            }

            //sendDataToBackend
            if (_settings.GetValueOrDefault("IsOnlineServicesActive", false))
            {
                // The upload is started but not awaited. "osrtupImport" goes to the online
                // endpoint and every other type to the local one. Programming then runs exactly as
                // it does offline.
                if (type == "osrtupImport")
                {
                    _restService.PostAsyncProgrammingData(configuration, writableProperties.ToList());
                }
                else
                {
                    _restService.PostAsyncProgrammingDataLocal(configuration, writableProperties.ToList());
                }

                switch (_reader.NfcTagType)
                {
                    case NfcTagType.NFC1:
                        ProgrammNfc1Device(nfc1Tag, nfc1Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC2:
                        ProgrammDevice(nfc2Tag, memoryBankIndices, 10, nfc2Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC3:
                        ProgrammNfc3Device(nfc3Tag, nfc3Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                }
            }
            else
            {
                switch (_reader.NfcTagType)
                {
                    case NfcTagType.NFC1:
                        ProgrammNfc1Device(nfc1Tag, nfc1Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC2:
                        ProgrammDevice(nfc2Tag, memoryBankIndices, 10, nfc2Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                    case NfcTagType.NFC3:
                        ProgrammNfc3Device(nfc3Tag, nfc3Tag.NfcTagSerial.Replace("-", ""), configuration);
                        break;
                }

            }
            Logger.Trace("ProgrammingService.ProgramFamilyConfiguration programming done.");
        }

        /// <summary>
        /// Looks up the service password under three naming schemes and returns its IntValue as
        /// uint, or 0 when no such property exists. The value is used as a plain number and not
        /// decrypted here.
        /// </summary>
        private uint GetServicePasswordDecryptedBytes(List<EcgProperty> properties)
        {

            var servicePasswordDecrypted = properties.Where(p => p.PropertyName == "MSK-0:ServicePwd" ||
                                                                p.PropertyName == "PwmConfig-0:ServicePwd" ||
                                                                p.PropertyName == "Pwd2-1:Password").FirstOrDefault();

            return servicePasswordDecrypted == null ? 0 : Convert.ToUInt32(servicePasswordDecrypted.IntValue);

        }

        /// <summary>
        /// Filter out the readonly properties
        /// </summary>
        /// <param name="properties">All loaded properties.</param>
        /// <returns>Writable properties</returns>
        public IEnumerable<EcgProperty> FilterForWritableProperties(IEnumerable<EcgProperty> properties)
        {
            // Deferred LINQ query: nothing is filtered until the result is enumerated. Each
            // enumeration re-evaluates ReadOnly, so ToList calls taken at different times can
            // differ if the flags change between them.
            return properties.Where(prop => prop.ReadOnly == false);
        }

        /// <summary>
        /// Applies each property to the cached NFC1 value table; unallocated properties are skipped
        /// inside WriteNfc1Property.
        /// </summary>
        private void UpdateContentPropertiesValues(IEnumerable<EcgProperty> properties)
        {
            Logger.Trace("ProgrammingService.UpdateContentPropertiesValues ...");

            foreach (EcgProperty property in properties)
            {
                WriteNfc1Property(property);
            }
        }

        /// <summary>
        /// Applies each property to the cached NFC2 banks. Only banks where a byte differed end up
        /// flagged as modified, which decides what ProgramConfiguration writes.
        /// </summary>
        private void UpdateMemoryBanks(IEnumerable<EcgProperty> properties)
        {
            Logger.Trace("ProgrammingService.UpdateMemoryBanks ...");

            foreach (EcgProperty property in properties)
            {
                WriteProperty(property);
            }
        }

        /// <summary>
        /// Applies each property to the matching field of the cached NFC3 tag content.
        /// </summary>
        private void UpdateTagContent(IEnumerable<EcgProperty> properties)
        {
            Logger.Trace("ProgrammingService.UpdateTagContent ...");

            foreach (EcgProperty property in properties)
            {
                WriteNfc3Property(property);
            }
        }

        /// <summary>
        /// Writes the whole NFC1 tag using the configuration's property dictionary, then reports
        /// result "0" to the backend on a background task. On failure it logs, reports "1" and
        /// rethrows, so callers still receive the exception. configuration must be non-null, and
        /// tag.SerialNumber is what gets reported.
        /// </summary>
        private void ProgrammNfc1Device(Nfc1Tag tag, string serialNumber = "", IConfiguration configuration = null)
        {
            Logger.Trace("ProgrammingService.ProgrammDeviceNfc1 ...");

            var tagOperations = new TagOperationsNfc1(_reader, ProgressChange, _configurationService, _persistenceService);

            try
            {
                tagOperations.WriteTag(tag, configuration.PropertyDictonary);

                Task.Factory.StartNew(() => _restService.PostAsyncProgrammingResult(tag, null, null, configuration, tag.SerialNumber, "0"));

            }
            catch (Exception ex)
            {
                Logger.Exception("ProgrammNfc1Device", ex);
                Task.Factory.StartNew(() => _restService.PostAsyncProgrammingResult(tag, null, null, configuration, tag.SerialNumber, "1"));
                throw ex;
            }
        }

        /// <summary>
        /// Programs only the listed NFC2 memory banks through TagEcgOperations, which also gets a
        /// clock and a random-byte source. firstProgress is the starting progress value: 10 for
        /// configuration writes and 30 for paste. Result reporting mirrors the NFC1 writer. The
        /// paste path passes no configuration, so null is reported there.
        /// </summary>
        private void ProgrammDevice(Nfc2Tag tag, List<int> memoryBankIndices, int firstProgress = 10, string serialNumber = "", IConfiguration configuration = null)
        {
            Logger.Trace("ProgrammingService.ProgrammDevice ...");

            var tagOperations = new TagEcgOperations(_reader, ProgressChange, firstProgress, new CurrentTimeService(), new GetRandomByteService());

            try
            {
                tagOperations.ProgramMemoryBanks(tag, memoryBankIndices.ToArray());

                Task.Factory.StartNew(() => _restService.PostAsyncProgrammingResult(null, tag, null, configuration, tag.SerialNumber, "0"));

            }
            catch (Exception ex)
            {
                Task.Factory.StartNew(() => _restService.PostAsyncProgrammingResult(null, tag, null, configuration, tag.SerialNumber, "1"));
                Logger.Exception("Error in ProgrammingService.ProgrammDevice : " + ex.Message, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the full NFC3 tag content with a freshly built password generator. It then
        /// reports "0", or on failure logs, reports "1" and rethrows.
        /// </summary>
        private void ProgrammNfc3Device(Nfc3Tag tag, string serialNumber = "", IConfiguration configuration = null)
        {
            Logger.Trace("ProgrammingService.ProgrammNfc3Device ...");

            var passwordGeneratingServiceNfc3 = new PasswordGeneratingServiceNfc3(_cryptographyService);
            var tagOperations = new TagOperationsNfc3(_reader, passwordGeneratingServiceNfc3, ProgressChange);

            try
            {
                tagOperations.WriteTag(tag);

                Task.Factory.StartNew(() => _restService.PostAsyncProgrammingResult(null, null, tag, configuration, tag.SerialNumber, "0"));

            }
            catch (Exception ex)
            {
                Logger.Exception("ProgrammNfc3Device", ex);
                Task.Factory.StartNew(() => _restService.PostAsyncProgrammingResult(null, null, tag, configuration, tag.SerialNumber, "1"));
                throw ex;
            }
        }

        /// <summary>
        /// Collects the indices of cached NFC2 banks flagged IsModified, in ascending order. For
        /// example, five banks with flags set on 2 and 4 give [2, 4]. This method does not clear
        /// the flags.
        /// </summary>
        private List<int> GetMemoryBankIndices()
        {
            var memoryBankIndices = new List<int>(10);
            for (int memoryBankIndex = 0; memoryBankIndex < _nfc2Tag.MemoryBanks.Count; ++memoryBankIndex)
            {
                if (_nfc2Tag.MemoryBanks[memoryBankIndex].IsModified) memoryBankIndices.Add(memoryBankIndex);
            }
            return memoryBankIndices;
        }

        // Defining methods that read a property value from device into a given property and vice verse for NFC2 and NFC1/3:
        private void WriteNfc1Property(EcgProperty property)
        {
            if (property.Allocation != null)
            {
                // The stored long is replaced only when it differs from the property's IntValue.
                if (!_nfc1Tag.ContentPropertiesValues[property.PropertyName].Equals(property.Value.IntValue))
                {
                    _nfc1Tag.ContentPropertiesValues[property.PropertyName] = Convert.ToInt64(property.Value.IntValue);
                }
            }
        }

        /// <summary>
        /// Encodes into the property's bank from the cached NFC2 tag. The bank is flagged modified
        /// only when a byte differed.
        /// </summary>
        private void WriteProperty(EcgProperty property) // for NFC2
        {
            if (property.Allocation != null)
            {
                MemoryBank memoryBank = GetMemoryBank(property);
                if (WritePropertyValue(property, memoryBank.Data.ToList()))
                    memoryBank.IsModified = true;
            }
        }

        /// <summary>
        /// Reaches the NFC3 field through two lookups: property name to content key, then content
        /// key to TagField.
        /// </summary>
        private void WriteNfc3Property(EcgProperty property)
        {
            if (property.Allocation != null)
            {
                if (_nfc3Tag.TagContent.ContentNames.TryGetValue(property.PropertyName, out string contentField))
                {
                    if (_nfc3Tag.TagContent.Content.TryGetValue(contentField, out TagField tagField))
                    {
                        tagField.Value = property.Value.IntValue;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the encoding from the allocation. A BitCount of 0 means a byte-aligned field,
        /// written as a raw byte array for array values or as an integer over ByteCount bytes. Any
        /// other BitCount means a bit field inside the single byte at ByteOffset. Returns whether
        /// any byte changed.
        /// </summary>
        private bool WritePropertyValue(EcgProperty property, List<byte> memoryBankData)
        {
            if (property.Allocation.BitCount == 0)
            {
                if (property.Value.ProgrammingValue.IsArray)
                    return WriteArrayValue(property.Value.ProgrammingValue, property.Allocation.ByteOffset, property.Allocation.ByteCount, property.Allocation.NetworkByteOrder, memoryBankData);
                else
                    return WriteNumberValue((ulong)property.Value.ProgrammingValue, property.Allocation.ByteOffset, property.Allocation.ByteCount, property.Allocation.NetworkByteOrder, memoryBankData);
            }
            else
                return WriteBitValue((ulong)property.Value.ProgrammingValue, property.Allocation.ByteOffset, property.Allocation.BitOffset, property.Allocation.BitCount, memoryBankData);
        }

        /// <summary>
        /// Copies at most min(size, array length) bytes starting at offset and reports whether any
        /// of them differed. For example, size 4 with a 2-byte value touches only offset and
        /// offset+1. An empty bank returns false without writing.
        /// </summary>
        private bool WriteArrayValue(ProgrammingValue value, int offset, int size, Allocation.ByteOrder byteOrder, List<byte> memoryBankData)
        {
            if (memoryBankData.Count == 0)
                return false;

            bool newValue = false;
            for (int i = 0; i < size && i < value._arrayProgrammingValue.Length; ++i)
            {
                if (memoryBankData[offset + i] != value[i])
                {
                    memoryBankData[offset + i] = value[i];
                    newValue = true;
                }
            }

            return newValue;
        }

        /// <summary>
        /// Splits value into size bytes, most significant first, by shifting right from 8*(size-1)
        /// down to 0. Lsb puts the low byte at offset: 0x1234 with size 2 gives data[offset]=0x34
        /// and data[offset+1]=0x12. The other order stores 0x12 then 0x34. Bytes above size are
        /// dropped, so 0x1234 with size 1 stores 0x34. Returns true when any stored byte changed.
        /// </summary>
        private bool WriteNumberValue(ulong value, int offset, int size, Allocation.ByteOrder byteOrder, List<byte> memoryBankData)
        {
            bool newValue = false;
            int shift = 8 * (size - 1);

            if (byteOrder == Allocation.ByteOrder.Lsb)
            {
                for (int i = size - 1; i >= 0; --i)
                {
                    var newByte = (byte)((value >> shift) & 0xFF);
                    if (memoryBankData[offset + i] != newByte)
                    {
                        memoryBankData[offset + i] = newByte;
                        newValue = true;
                    }

                    shift = shift - 8;
                }
            }
            else
            {
                for (int i = 0; i < size; ++i)
                {
                    var newByte = (byte)((value >> shift) & 0xFF);
                    if (memoryBankData[offset + i] != newByte)
                    {
                        memoryBankData[offset + i] = newByte;
                        newValue = true;
                    }

                    shift = shift - 8;
                }
            }
            return newValue;
        }

        /// <summary>
        /// Clears bitCount bits starting at bitOffset and ORs in the shifted value. Example:
        /// bitOffset 2, bitCount 3, value 5 on byte 0xFF gives allBits 7; the mask clears 0x1C,
        /// leaving 0xE3, and OR 0x14 gives 0xF7. Only that one byte is touched, so a field must fit
        /// inside it. Returns true only if the byte changed.
        /// </summary>
        private bool WriteBitValue(ulong value, int byteOffset, int bitOffset, int bitCount, List<byte> memoryBankData)
        {
            int allBits = (1 << bitCount) - 1;
            int mask = ~(allBits << bitOffset);

            var newByte = (byte)((memoryBankData[byteOffset] & mask) | (byte)value << bitOffset);
            if (memoryBankData[byteOffset] != newByte)
            {
                memoryBankData[byteOffset] = newByte;
                return true;
            }

            return false;
        }

        /// <summary>
        /// NFC1 values come from the tag's name-to-long table rather than from raw bytes.
        /// Unallocated properties keep their current value.
        /// </summary>
        private void ReadNfc1Property(EcgProperty property)
        {
            if (property.Allocation != null)
            {
                ReadPropertyValue(property, _nfc1Tag);
            }
        }

        /// <summary>
        /// NFC2 values are decoded from the raw bytes of the property's bank in the cached tag.
        /// </summary>
        private void ReadProperty(EcgProperty property)
        {
            if (property.Allocation != null)
            {
                MemoryBank memoryBank = GetMemoryBank(property);
                ReadPropertyValue(property, memoryBank.Data.ToList());
            }
        }

        /// <summary>
        /// NFC3 values come from the tag's name-to-long table, like NFC1. Unallocated properties
        /// keep their current value.
        /// </summary>
        private void ReadNfc3Property(EcgProperty property)
        {
            if (property.Allocation != null)
            {
                ReadPropertyValue(property, _nfc3Tag);
            }
        }

        /// <summary>
        /// A name missing from the value table yields 0 rather than an error, so an absent entry
        /// and a stored zero look the same to callers.
        /// </summary>
        private void ReadPropertyValue(EcgProperty property, Nfc1Tag tag)
        {
            if (tag.ContentPropertiesValues.TryGetValue(property.PropertyName, out long value))
            {
                property.Value.ProgrammingValue = new ProgrammingValue((ulong)value);
            }
            else
            {
                property.Value.ProgrammingValue = new ProgrammingValue(0);
            }
        }

        /// <summary>
        /// Mirrors WritePropertyValue: array or byte-aligned number when BitCount is 0, otherwise a
        /// bit field. Whether the bytes are read as an array depends on the kind of the property's
        /// current ProgrammingValue, so the property must already hold a value of the right kind.
        /// Names in UintPropertyPwd are stored as uint instead of ulong. Any exception inside, such
        /// as an out-of-range byte in ReadBitValue, is swallowed and the previous value stays.
        /// </summary>
        private void ReadPropertyValue(EcgProperty property, List<byte> memoryBankData)
        {
            try
            {
                if (property.Allocation.BitCount == 0)
                {
                    if (property.Value.ProgrammingValue.IsArray)
                        property.Value.ProgrammingValue = ReadArrayValue(property.Allocation.ByteOffset, property.Allocation.ByteCount, property.Allocation.NetworkByteOrder, memoryBankData);
                    else
                    {
                        if (UintPropertyPwd.Contains(property.PropertyName))
                            property.Value.ProgrammingValue = (ProgrammingValue)(uint)ReadNumberValue(property.Allocation.ByteOffset, property.Allocation.ByteCount, property.Allocation.NetworkByteOrder, memoryBankData);
                        else
                            property.Value.ProgrammingValue = (ProgrammingValue)(ulong)ReadNumberValue(property.Allocation.ByteOffset, property.Allocation.ByteCount, property.Allocation.NetworkByteOrder, memoryBankData);
                    }
                }
                else
                {
                    if (UintPropertyPwd.Contains(property.PropertyName))
                        property.Value.ProgrammingValue = (ProgrammingValue)(uint)ReadBitValue(property.Allocation.ByteOffset, property.Allocation.BitOffset, property.Allocation.BitCount, memoryBankData);
                    else
                        property.Value.ProgrammingValue = (ProgrammingValue)(ulong)ReadBitValue(property.Allocation.ByteOffset, property.Allocation.BitOffset, property.Allocation.BitCount, memoryBankData);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same rule as the NFC1 reader, using the NFC3 tag's ContentPropertyValues table; unknown
        /// names become 0.
        /// </summary>
        private void ReadPropertyValue(EcgProperty property, Nfc3Tag tag)
        {
            if (tag.ContentPropertyValues.TryGetValue(property.PropertyName, out long value))
            {
                property.Value.ProgrammingValue = new ProgrammingValue((ulong)value);
            }
            else
            {
                property.Value.ProgrammingValue = new ProgrammingValue(0);
            }
        }

        /// <summary>
        /// Returns a copy of size bytes from offset. When the range passes the end it logs an error
        /// and returns an empty array. For example, offset 10 with size 8 in a 16-byte bank is
        /// rejected because 18 &gt; 16.
        /// </summary>
        private ProgrammingValue ReadArrayValue(int offset, int size, Allocation.ByteOrder byteOrder, List<byte> memoryBankData)
        {
            if (offset + size > memoryBankData.Count)
            {
                Logger.Error("ProgrammingService.ReadArrayValue offset out of range,");
                return new ProgrammingValue(new byte[0]);
            }

            return new ProgrammingValue(memoryBankData.GetRange(offset, size).ToArray());
        }

        /// <summary>
        /// Inverse of WriteNumberValue with the same range rule, returning 0 when the range passes
        /// the end. Bytes 0x34, 0x12 at offset read as 0x1234 for Lsb and as 0x3412 otherwise. For
        /// Lsb the last byte is shifted by 8*(size-1) and the first by 0.
        /// </summary>
        private long ReadNumberValue(int offset, int size, Allocation.ByteOrder byteOrder, List<byte> memoryBankData)
        {
            if (offset + size > memoryBankData.Count)
            {
                Logger.Error("ProgrammingService.ReadNumberValue offset out of range,");
                return 0;
            }

            long value = 0;
            int shift = 8 * (size - 1);

            if (byteOrder == Allocation.ByteOrder.Lsb)
            {
                for (int i = size - 1; i >= 0; --i)
                {
                    value += (long)memoryBankData[offset + i] << shift;
                    shift = shift - 8;
                }
            }
            else
            {
                for (int i = 0; i < size; ++i)
                {
                    value += (long)memoryBankData[offset + i] << shift;
                    shift = shift - 8;
                }
            }

            return value;

        }

        /// <summary>
        /// Extracts bitCount bits at bitOffset. Byte 0xF7 with bitOffset 2 and bitCount 3 gives
        /// (0xF7 &gt;&gt; 2) &amp; 7 = 5, the inverse of the WriteBitValue example.
        /// </summary>
        private int ReadBitValue(int byteOffset, int bitOffset, int bitCount, List<byte> memoryBankData)
        {
            int allBits = (1 << bitCount) - 1;
            int value = (memoryBankData[byteOffset] >> bitOffset) & allBits;
            return value;
        }

        /// <summary>
        /// Allocation.MemoryBank is used directly as a list index into the cached NFC2 banks. These
        /// are the same positions GetMemoryBankIndex returns for TOC entries.
        /// </summary>
        private MemoryBank GetMemoryBank(EcgProperty property) // for NFC2
        {
            return _nfc2Tag.MemoryBanks[property.Allocation.MemoryBank];
        }

        /// <summary>
        /// Returns the cached NFC1 tag object itself when its CRC flag is set, or null otherwise.
        /// Later edits to the cache also show up in the returned object.
        /// </summary>
        public Nfc1Tag CopyNFC1Device()
        {
            if (IsTagValid(_nfc1Tag))
            {
                return _nfc1Tag;
            }
            return null;
        }

        /// <summary>
        /// Applies full NFC2 validation including memory-bank CRCs. A bad bank CRC throws -14 from
        /// IsTagValid instead of producing null.
        /// </summary>
        public Nfc2Tag CopyDevice()
        {
            if (IsTagValid(_nfc2Tag))
            {
                return _nfc2Tag;
            }
            return null;
        }

        /// <summary>
        /// Skips only the memory-bank CRC checks; the identification, TOC, status and control CRCs
        /// still have to pass.
        /// </summary>
        public Nfc2Tag CopyDeviceWithoutCRC()
        {
            if (IsTagValid(_nfc2Tag, false))
            {
                return _nfc2Tag;
            }
            return null;
        }

        /// <summary>
        /// Returns the cached NFC3 tag object when every content field has a value, or null
        /// otherwise.
        /// </summary>
        public Nfc3Tag CopyNFC3Device()
        {
            if (IsTagValid(_nfc3Tag))
            {
                return _nfc3Tag;
            }
            return null;
        }

        /// <summary>
        /// Reads just enough of the tag now on the reader to compare it with the cached one; a
        /// match needs the same GTIN and the same reader serial. NFC1 ignores register CRCs for the
        /// reason noted below. NFC2 also requires a good CRC on the fresh identification registers.
        /// NFC3 performs a full content read. The new tag's serial is copied from the reader, so a
        /// swapped tag shows up as a serial mismatch.
        /// </summary>
        public bool IsSameDevice()
        {
            Logger.Trace("IsSameDevice started");
            ProgressChange.Invoke(this, 5);

            switch (_reader.NfcTagType)
            {
                case NfcTagType.NFC1:

                    var destNfc1Tag = new Nfc1Tag();
                    var lowLevelOperationsNfc1 = new LowLevelOperationsNfc1(_reader);
                    destNfc1Tag.NfcTagSerial = _reader.NfcTagSerial;

                    lowLevelOperationsNfc1.ReadDeviceIdentificationRegisters(destNfc1Tag);

                    //crc are not used for comparison because they can coincide for example :  0000000 and 0000FFFF
                    if (_nfc1Tag.DeviceIdentificationRegistersNfc1.Gtin == destNfc1Tag.DeviceIdentificationRegistersNfc1.Gtin &&
                        _nfc1Tag.NfcTagSerial == destNfc1Tag.NfcTagSerial)
                    {
                        return true;
                    }

                    return false;
                case NfcTagType.NFC2:
                    var destNfc2Tag = new Nfc2Tag();
                    var lowLevelOperations = new LowLevelOperations(_reader);
                    destNfc2Tag.NfcTagSerial = _reader.NfcTagSerial;

                    lowLevelOperations.ReadDeviceIdentificationRegisters(destNfc2Tag);

                    if (destNfc2Tag.DeviceIdentificationRegisters.CrcIsCorrect)
                    {
                        if (_nfc2Tag.DeviceIdentificationRegisters.Gtin == destNfc2Tag.DeviceIdentificationRegisters.Gtin &&
                            _nfc2Tag.NfcTagSerial == destNfc2Tag.NfcTagSerial)
                        {
                            return true;
                        }
                    }
                    return false;
                case NfcTagType.NFC3:

                    var destNfc3Tag = new Nfc3Tag();
                    var passwordGeneratingServiceNfc3 = new PasswordGeneratingServiceNfc3(_cryptographyService);
                    var lowLevelOperationsNfc3 = new LowLevelOperationsNfc3(_reader, passwordGeneratingServiceNfc3);
                    lowLevelOperationsNfc3.Read(destNfc3Tag);
                    destNfc3Tag.NfcTagSerial = _reader.NfcTagSerial;

                    if (_nfc3Tag.TagContent.Gtin.Value == destNfc3Tag.TagContent.Gtin.Value && _nfc3Tag.NfcTagSerial == destNfc3Tag.NfcTagSerial)
                    {
                        return true;
                    }
                    return false;
                default: return false; //Should not be executed
            }
        }

        /// <summary>
        /// Decides whether the tuning factor and default current may be carried over to the NFC2
        /// tag now on the reader. If so, it flags their banks modified in the cached tag. It reads
        /// the destination's identification, TOC, passwords and permissions, and requires a good
        /// identification CRC and the cached GTIN. With no destination master password the transfer
        /// always happens. Otherwise the tuning-factor lock decides: None transfers, Service
        /// transfers only when currentPassword equals the decrypted service password, and Master
        /// refuses.
        /// </summary>
        public bool IsSameFamilyDevice(uint currentPassword)
        {
            Logger.Trace("IsSameFamilyDevice started");
            ProgressChange.Invoke(this, 5);

            var destTag = ReadDeviceIdentification();
            var destMasterPassword = ReadMasterPassword(destTag);
            var destServicePassword = ReadServicePassword(destTag);

            // DecryptPasswordForCopy returns null for a zero password, and the null check below
            // then turns that into 0.
            var destServicePasswordDecryptedBytes = DecryptPasswordForCopy(destServicePassword);

            if (BitConverter.IsLittleEndian && destServicePasswordDecryptedBytes != null)
            {
                Array.Reverse(destServicePasswordDecryptedBytes, 0, 4);
            }

            var destServicePasswordDecrypted = destServicePasswordDecryptedBytes == null ? 0 : BitConverter.ToUInt32(destServicePasswordDecryptedBytes, 0);

            var configuration = _configurationService.GetCurrentConfiguration();
            // Refreshes the tuning-factor property from the cached tag before it is used;
            // GetPropertyValues also publishes the properties-read event. First() throws when the
            // configuration has no "TF-0:Enable" entry.
            var tuningFactorFeatures = configuration.PropertyDictonary.Where(c => c.Key == "TF-0:Enable").Select(c => c.Value);

            GetPropertyValues(tuningFactorFeatures);

            var tuningFactorFeature = tuningFactorFeatures.First();

            // Takes the first present of three default-current names; First() throws when none of
            // them exists.
            var systemLevelProperty = configuration.PropertyDictonary.Where(c => c.Key == "OTConfig-2:DefaultOpCurrent"
                || c.Key == "PwmConfig-0:DefaultOpCurrent" || c.Key == "OTConfig-3:DefaultOpCurrent").Select(c => c.Value).First();

            var destPermissionUser = ReadPermissionUser(destTag);
            var destPermissionService = ReadPermissionService(destTag);

            // The permission masks are cast to int. The lock is then decided by the bit that the
            // "Tuning Factor: Level" permission names.
            var tupningFactorProtectionLock = GetTuningFactorFamilyProtectionLock(configuration, (int)destPermissionUser, (int)destPermissionService);

            if (destTag.DeviceIdentificationRegisters.CrcIsCorrect && _nfc2Tag.DeviceIdentificationRegisters.Gtin == destTag.DeviceIdentificationRegisters.Gtin)
            {
                if (destMasterPassword == 0)
                {
                    WriteFamilyProperty(tuningFactorFeature);
                    WriteFamilyProperty(systemLevelProperty);
                    return true;
                }
                else
                {
                    switch (tupningFactorProtectionLock)
                    {
                        case ProtectionLock.Master:
                            return false;
                        case ProtectionLock.Service:
                            if (currentPassword == destServicePasswordDecrypted)
                            {
                                WriteFamilyProperty(tuningFactorFeature);
                                WriteFamilyProperty(systemLevelProperty);
                            }

                            return currentPassword == destServicePasswordDecrypted;
                        case ProtectionLock.None:
                            WriteFamilyProperty(tuningFactorFeature);
                            WriteFamilyProperty(systemLevelProperty);
                            return true;
                        default: return false; //should not happen
                    }
                }


            }

            return false;
        }

        /// <summary>
        /// Only flags the property's bank in the cached NFC2 tag. No bytes change, so the next bank
        /// programming rewrites that bank as it was read.
        /// </summary>
        private void WriteFamilyProperty(EcgProperty property) //NFC2
        {
            MemoryBank memoryBank = GetMemoryBank(property);

            memoryBank.IsModified = true;
        }

        /// <summary>
        /// permission.Value is a bit position, tested first in the user mask and then in the
        /// service mask. For example, Value 3 tests 0x08: user 0x08 gives None, user 0 with service
        /// 0x0C gives Service, and masks without bit 3 give Master. A configuration without this
        /// permission gives None.
        /// </summary>
        private ProtectionLock GetTuningFactorFamilyProtectionLock(IConfiguration configuration, int permissionsUser, int permissionsService)
        {
            if (configuration.PermissionsDictonary.TryGetValue("Tuning Factor: Level", out Permission permission))
            {
                long idx = permissionsUser & (1 << permission.Value);
                if (idx > 0)
                {
                    return ProtectionLock.None;
                }
                else
                {
                    long idx2 = permissionsService & (1 << permission.Value);
                    if (idx2 > 0)
                    {
                        return ProtectionLock.Service;
                    }
                    else
                        return ProtectionLock.Master;
                }
            }
            else
            {
                return ProtectionLock.None;
            }
        }

        /// <summary>
        /// A given destination property decides through its BoolValue. Otherwise the feature counts
        /// as enabled unless the tuning factor is 0 or its maximum equals its minimum. For example,
        /// factor 90 with limits 80..100 is enabled, while limits 100..100 disable it. Each lookup
        /// takes the first TF or PwmConfig name present, and First() throws when neither is there.
        /// </summary>
        public bool TuningFactorFeatureIsEnabled(EcgProperty tuningFactorFeatureDest, Dictionary<string,EcgProperty> PropertyDictonary)
        {
            if(tuningFactorFeatureDest != null)
            {
                return tuningFactorFeatureDest.BoolValue;
            } else
            {
                var tuningFactorProperty = PropertyDictonary.Where(c => c.Key == "TF-0:TuningFactor" || c.Key == "PwmConfig-0:TuningFactor").Select(c => c.Value).First();
                var tuningFactorMaximumProperty = PropertyDictonary.Where(c => c.Key == "TF-0:MaximumTuningFactor" || c.Key == "PwmConfig-0:MaximumTuningFactor").Select(c => c.Value).First();
                var tuningFactorMinimumProperty = PropertyDictonary.Where(c => c.Key == "TF-0:MinimumTuningFactor" || c.Key == "PwmConfig-0:MinimumTuningFactor").Select(c => c.Value).First();

                if (tuningFactorProperty.IntValue == 0 || tuningFactorMaximumProperty.IntValue == tuningFactorMinimumProperty.IntValue)
                {
                    return false;
                } else
                return true;
            }
        }

        /// <summary>
        /// Copies the cached source's NFC2 banks onto the tag now on the reader, provided GTIN and
        /// firmware major match; a mismatch returns false without writing. Passwords are read raw
        /// from both tags, decrypted for the copy, and the encrypted source values are turned into
        /// byte arrays before CopyMemoryBanks writes them.
        /// </summary>
        public bool PasteDevice(Nfc2Tag sourceTag)
        {
            Logger.Trace("PasteDevice started");
            ProgressChange.Invoke(this, 5);

            // Only identification and TOC are read here, so MemoryBanks stays null and the
            // password reads below load single banks temporarily.
            var destTag = ReadDeviceIdentification();

            if (IsPasteOperationPossible(sourceTag, destTag))
            {

                var sourceMasterPassword = ReadMasterPassword(sourceTag);
                var destMasterPassword = ReadMasterPassword(destTag);

                // The copy is allowed when both master passwords are equal, including both zero,
                // or when the destination has none. A destination holding a different password
                // throws -10.
                if (sourceMasterPassword == destMasterPassword || destMasterPassword == 0)
                {
                    var sourceServicePassword = ReadServicePassword(sourceTag);

                    // A zero source password yields null here, and CopyMemoryBanks then leaves
                    // that password's bytes as cloned.
                    var masterPasswordBytes = DecryptPasswordForCopy(sourceMasterPassword);
                    var servicePasswordBytes = DecryptPasswordForCopy(sourceServicePassword);

                    //decrypt the master password from destination memory for the puspose of calculation of confirmation byte 
                    var masterPasswordBytesTarget = destMasterPassword == 0 ? BitConverter.GetBytes(destMasterPassword) : DecryptPasswordForCopy(destMasterPassword);

                    //convert platform depended master password to platform independent byte array
                    var masterPasswordEncrypted = BitConverter.GetBytes(sourceMasterPassword);
                    var servicePasswordEncrypted = BitConverter.GetBytes(sourceServicePassword);

                    // The arrays come out big-endian on every host: GetBytes already gives that
                    // order on big-endian hosts, and little-endian ones reverse it here.
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(masterPasswordEncrypted, 0, 4);
                        Array.Reverse(servicePasswordEncrypted, 0, 4);
                    }

                    CopyMemoryBanks(sourceTag, destTag, masterPasswordBytesTarget, masterPasswordBytes, servicePasswordBytes,
                                        masterPasswordEncrypted, servicePasswordEncrypted);

                    Logger.Trace("PasteDevice success");
                    return true;
                }
                else
                {
                    throw new OperationFailedException("PasteDevice: Master passwords are not the same!", -10);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the NFC3 tag now on the reader in full. When GTIN and firmware match the source,
        /// the source content is written onto it; a mismatch returns false without writing.
        /// </summary>
        public bool PasteDeviceNFC3(Nfc3Tag sourceTag)
        {
            Logger.Trace("PasteDevice started");
            ProgressChange.Invoke(this, 5);

            var destTag = ReadNFC3Tag();

            if (IsPasteOperationPossible(sourceTag, destTag))
            {
                CopyTagContent(sourceTag, destTag);

                Logger.Trace("PasteDevice success");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Routes a copy to the tag on the reader. For NFC2 and NFC3, an identical GTIN and
        /// firmware major leads to a plain paste, and anything else to FamilyProgrammingDevice,
        /// which converts the source through the backend. NFC1 always goes through family
        /// programming. The three message strings are only passed on to the REST calls.
        /// </summary>
        public bool PasteFamilyDevice(Nfc1Tag sourceNfc1Tag, Nfc2Tag sourceNfc2Tag, Nfc3Tag sourceNfc3Tag,
                                         string waitMessage, string errorOsrtupMessage, string errorFamilyProgrammingMessage)
        {
            Logger.Trace("PasteFamilyDevice started");

            ProgressChange.Invoke(this, 5);

            switch (_reader.NfcTagType)
            {
                case NfcTagType.NFC1:
                    var destNfc1Tag = ReadDeviceIdentificationNFC1();
                    var gtinNfc1 = destNfc1Tag.DeviceIdentificationRegistersNfc1.Gtin.ToString();
                    var fwnfc1 = destNfc1Tag.DeviceIdentificationRegistersNfc1.FwMajorVersion.ToString();
                    var hwNfc1 = destNfc1Tag.DeviceIdentificationRegistersNfc1.HwMajorVersion.ToString();

                    return FamilyProgrammingDevice(sourceNfc1Tag, null, null, destNfc1Tag,
                                                    null, null, gtinNfc1, fwnfc1, hwNfc1, waitMessage, errorOsrtupMessage, errorFamilyProgrammingMessage);

                case NfcTagType.NFC2:
                    // With PWM configuration the full destination tag is read, banks included. The
                    // PWM master-password check in FamilyProgrammingDevice indexes destination
                    // memory banks.
                    var destTag = _keyService.IsPWMConfig() ? ReadDestNfc2Tag() : ReadDeviceIdentification();
                    var gtin = destTag.DeviceIdentificationRegisters.Gtin.ToString();
                    var fw = destTag.DeviceIdentificationRegisters.FwMajorVersion.ToString();
                    var hw = destTag.DeviceIdentificationRegisters.HwMajorVersion.ToString();

                    if (IsPasteOperationPossible(sourceNfc2Tag, destTag))
                    {
                        // PasteDevice reads the destination identification again itself before
                        // copying.
                        return PasteDevice(sourceNfc2Tag);
                    }
                    else
                    {
                        return FamilyProgrammingDevice(null, sourceNfc2Tag, null, null,
                                                        destTag, null, gtin, fw, hw, waitMessage, errorOsrtupMessage, errorFamilyProgrammingMessage);
                    }

                case NfcTagType.NFC3:
                    var destNfc3Tag = ReadNFC3Tag();
                    var gtin3 = destNfc3Tag.TagContent.Gtin.Value.ToString();
                    var fw3 = destNfc3Tag.TagContent.FW.Value.ToString();
                    var hw3 = destNfc3Tag.TagContent.HW.Value.ToString();

                    if (IsPasteOperationPossible(sourceNfc3Tag, destNfc3Tag))
                    {
                        return PasteDeviceNFC3(sourceNfc3Tag);
                    }
                    else
                    {
                        return FamilyProgrammingDevice(null, null, sourceNfc3Tag, null,
                                                        null, destNfc3Tag, gtin3, fw3, hw3, waitMessage, errorOsrtupMessage, errorFamilyProgrammingMessage);
                    }

                default: return false; //should not happen
            }
        }

        /// <summary>
        /// Reads a complete NFC2 tag into a new object, without cancellation and without checking
        /// the read result.
        /// </summary>
        public Nfc2Tag ReadDestNfc2Tag()
        {
            var destTag = new Nfc2Tag();
            var operations = new TagOperations(_reader, ProgressChange);
            operations.ReadTag(destTag, default);
            return destTag;
        }
        /// <summary>
        /// Online, it turns the source into an osrtur stream, has the backend convert it to osrtup,
        /// and requests the family variant for the destination GTIN, firmware and hardware. That
        /// variant is then programmed onto the destination. The .Result calls block the calling
        /// thread until the backend answers. Without internet access it falls back to a plain
        /// paste: NFC3 when destNfc2Tag is null, NFC2 otherwise; an NFC1 destination has none and
        /// returns false. Exceptions are logged and rethrown.
        /// </summary>
        public bool FamilyProgrammingDevice(Nfc1Tag sourceNfc1Tag, Nfc2Tag sourceNfc2Tag, Nfc3Tag sourceNfc3Tag,
                                               Nfc1Tag destNfc1Tag, Nfc2Tag destNfc2Tag, Nfc3Tag destNfc3Tag,
                                               string gtin, string fw, string hw,
                                               string waitMessage, string errorOsrtupMessage, string errorFamilyProgrammingMessage)
        {
            var passwordException = false;

            var result = false;

            // Connectivity is checked once at the start, and only full internet access takes the
            // backend path.
            var current = Connectivity.NetworkAccess;
            if (current == NetworkAccess.Internet)
            {
                try
                {
                    List<EcgProperty> writableProperties = null;

                    var loader = new ConfigurationService.DeviceDescriptionFileLoader();

                    // An NFC1 source carries its own stream; for NFC2 and NFC3 the loader
                    // generates one from the tag.
                    var osrturStream = sourceNfc1Tag != null ? sourceNfc1Tag.OsrturStream : loader.GenerateOsrturFromTag(sourceNfc1Tag, sourceNfc2Tag, sourceNfc3Tag);

                    // Task failures surface here wrapped in AggregateException and reach the catch
                    // below.
                    var memoryOsrupStream = _restService.PostAsyncGenerateOsrtupFromOsrtur(osrturStream, waitMessage, errorOsrtupMessage).Result;

                    var variant = _restService.PostAsyncProgrammingFamilyData(memoryOsrupStream, gtin, fw, hw, waitMessage, errorFamilyProgrammingMessage).Result;
                    // For PWM-config variants, a bad CRC on the destination bank holding the
                    // master password sets passwordException. Under PWM configuration that skips
                    // the unlock checks below. destNfc2Tag must be non-null with its banks loaded
                    // here.
                    if (variant.PropertyDictonary.ContainsKey("PwmConfig-0:MasterPwd"))
                    {
                        var protectedProperties = _configurationService.GetConfigurationPropertyForSerialNumber(variant).ToList();
                        var memoryBankIdx = protectedProperties.First(prop => prop.PropertyName == "PwmConfig-0:MasterPwd").Allocation.MemoryBank;
                        if (destNfc2Tag.MemoryBanks[memoryBankIdx].CrcIsCorrect == false)
                        {
                            passwordException = true;
                        }
                    }

                    if (!(_keyService.IsPWMConfig() && passwordException))
                    {
                        // Unlock rule for an NFC2 destination with a non-zero master password: the
                        // variant must allow unlocking, and the stored password must differ from
                        // the rework key after Pin.EncryptMsk. Either failure throws -13.
                        if (destNfc2Tag != null && ReadMasterPassword(destNfc2Tag) != 0)
                        {
                            if (!variant.UnlockDriver)
                            {
                                throw new OperationFailedException("FamilyProgrammingDevice: Programming options does not allow to unlock the driver!", -13);
                            }

                            if (ReadMasterPassword(destNfc2Tag) == Pin.EncryptMsk(variant.ReworkKey))
                            {
                                throw new OperationFailedException("FamilyProgrammingDevice: Programming options does not allow to unlock the driver!", -13);
                            }
                        }
                    }

                    writableProperties = variant.PropertyDictonary.Values.ToList();

                    RemoveMonitoringDataProperties(writableProperties);

                    ProgramFamilyConfiguration(writableProperties, "osrtupImport", destNfc1Tag, destNfc2Tag, destNfc3Tag);

                    result = true;

                }
                catch (Exception ex)
                {
                    Logger.TaggedException("Error in ProgrammingService.FamilyProgrammingDevice " + ex.Message, "", ex);
                    throw ex;
                }
            }
            else if (destNfc1Tag == null)
            {
                result = destNfc2Tag == null ? PasteDeviceNFC3(sourceNfc3Tag) : PasteDevice(sourceNfc2Tag);
            }
            return result;
        }

        /// <summary>
        /// Removes the first property with each listed name. For a missing name, Find returns null
        /// and Remove(null) changes nothing unless the list holds a null entry.
        /// </summary>
        public void RemoveMonitoringDataProperties(List<EcgProperty> properties)
        {
            properties.Remove(properties.Find(x => x.PropertyName == "ValData202-0:MonitoringDataContent"));
            properties.Remove(properties.Find(x => x.PropertyName == "ValData203-0:MonitoringDataContent"));
            properties.Remove(properties.Find(x => x.PropertyName == "ValData204-0:MonitoringDataContent"));
            properties.Remove(properties.Find(x => x.PropertyName == "ValData205-0:MonitoringDataContent"));
            properties.Remove(properties.Find(x => x.PropertyName == "ValData206-0:MonitoringDataContent"));
            properties.Remove(properties.Find(x => x.PropertyName == "ValData202-0")); //Startup Current
        }

        /// <summary>
        /// A zero value means no password and yields null instead of bytes. Other values are
        /// decrypted by Pin.DecryptMsk and the resulting array is reversed in place before it is
        /// returned.
        /// </summary>
        private byte[] DecryptPasswordForCopy(uint passwordEcryptedUint)
        {
            if (passwordEcryptedUint == 0)
                return null;

            var passwordDecryptedBytes = Pin.DecryptMsk(passwordEcryptedUint);
            Array.Reverse(passwordDecryptedBytes);
            return passwordDecryptedBytes;
        }

        /// <summary>
        /// Linear search of the TOC for the first entry with the given MpcId; the position found
        /// also indexes MemoryBanks. Returns -1 when the id is absent, and callers then try their
        /// fallback ids.
        /// </summary>
        private int GetMemoryBankIndex(Nfc2Tag tag, int id)
        {
            for (int index = 0; index < tag.TableOfContent.ContentTable.Count; ++index)
            {
                if (tag.TableOfContent.ContentTable[index].MpcId == id)
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Reads the NFC1 password straight from the tag's value table, casting the stored long to
        /// uint.
        /// </summary>
        private uint ReadMasterPassword(Nfc1Tag tag)
        {
            return (uint)tag.ContentPropertiesValues["Pwd1-1:Password"];
        }

        /// <summary>
        /// Finds the password bank by id 29, then 27, then 50, and reads a uint at byte 0. For a
        /// tag with no banks loaded, as after an identification-only read, it creates placeholder
        /// slots, reads just that bank from the reader, then resets MemoryBanks to null. The tag
        /// then looks as it did before the call. If none of the ids exists, the index stays -1 and
        /// the bank access throws.
        /// </summary>
        private uint ReadMasterPassword(Nfc2Tag tag)
        {
            uint masterPassword = 0;
            var masterPasswordIndex = 0;
            var memoryBankIndex = GetMemoryBankIndex(tag, 29); // MemoryBank containing Master Password

            if (memoryBankIndex < 0)
            {
                //Old Master Password
                memoryBankIndex = GetMemoryBankIndex(tag, 27);

                if(memoryBankIndex < 0)
                {
                    memoryBankIndex = GetMemoryBankIndex(tag, 50);
                }
            }


            var isInitLocalMemoryBanks = false;

            if (tag.MemoryBanks == null)
            {
                isInitLocalMemoryBanks = true;
                CreateDestMemoryBankList(tag, tag.TableOfContent.ContentTable.Count);
                var operations = new LowLevelOperations(_reader);
                operations.ReadMemoryBank(tag, memoryBankIndex);
            }

            masterPassword = tag.MemoryBanks[memoryBankIndex].Data.GetUInt32(masterPasswordIndex);

            if (isInitLocalMemoryBanks)
            {
                tag.MemoryBanks = null;
            }

            return masterPassword;
        }

        /// <summary>
        /// Uses the same bank search and temporary bank loading as ReadMasterPassword. The offset
        /// follows the bank found: 4 in bank 29, 12 in bank 27, 4 in bank 50.
        /// </summary>
        private uint ReadServicePassword(Nfc2Tag tag)
        {
            uint servicePassword = 0;
            var servicePasswordIndex = 4;
            var memoryBankIndex = GetMemoryBankIndex(tag, 29); // MemoryBank containing Master Password

            if (memoryBankIndex < 0)
            {
                memoryBankIndex = GetMemoryBankIndex(tag, 27);
                servicePasswordIndex = 12;
                if (memoryBankIndex < 0)
                {
                    memoryBankIndex = GetMemoryBankIndex(tag, 50);
                    servicePasswordIndex = 4;
                }
            }

            var isInitLocalMemoryBanks = false;

            if (tag.MemoryBanks == null)
            {
                isInitLocalMemoryBanks = true;
                CreateDestMemoryBankList(tag, tag.TableOfContent.ContentTable.Count);
                var operations = new LowLevelOperations(_reader);
                operations.ReadMemoryBank(tag, memoryBankIndex);
            }

            servicePassword = tag.MemoryBanks[memoryBankIndex].Data.GetUInt32(servicePasswordIndex);

            if (isInitLocalMemoryBanks)
            {
                tag.MemoryBanks = null;
            }

            return servicePassword;
        }

        /// <summary>
        /// Reads bank 27 at offset 20, falling back to bank 50 at offset 8; bank 29 is not searched
        /// here. Banks are loaded temporarily as in ReadMasterPassword.
        /// </summary>
        private uint ReadPermissionUser(Nfc2Tag tag)
        {
            uint permissionUser = 0;
            var permissionUserIndex = 20;
            var memoryBankIndex = GetMemoryBankIndex(tag, 27); // MemoryBank containing Master Password

            if (memoryBankIndex < 0)
            {
                memoryBankIndex = GetMemoryBankIndex(tag, 50);
                permissionUserIndex = 8;
            }

            var isInitLocalMemoryBanks = false;

            if (tag.MemoryBanks == null)
            {
                isInitLocalMemoryBanks = true;
                CreateDestMemoryBankList(tag, tag.TableOfContent.ContentTable.Count);
                var operations = new LowLevelOperations(_reader);
                operations.ReadMemoryBank(tag, memoryBankIndex);
            }

            permissionUser = tag.MemoryBanks[memoryBankIndex].Data.GetUInt32(permissionUserIndex);

            if (isInitLocalMemoryBanks)
            {
                tag.MemoryBanks = null;
            }

            return permissionUser;
        }

        /// <summary>
        /// Reads bank 27 at offset 24, falling back to bank 50 at offset 12. Banks are loaded
        /// temporarily as in ReadMasterPassword.
        /// </summary>
        private uint ReadPermissionService(Nfc2Tag tag)
        {
            uint permissionService = 0;
            var permissionServiceIndex = 24;
            var memoryBankIndex = GetMemoryBankIndex(tag, 27); // MemoryBank containing Master Password

            if (memoryBankIndex < 0)
            {
                memoryBankIndex = GetMemoryBankIndex(tag, 50);
                permissionServiceIndex = 12;
            }

            var isInitLocalMemoryBanks = false;

            if (tag.MemoryBanks == null)
            {
                isInitLocalMemoryBanks = true;
                CreateDestMemoryBankList(tag, tag.TableOfContent.ContentTable.Count);
                var operations = new LowLevelOperations(_reader);
                operations.ReadMemoryBank(tag, memoryBankIndex);
            }

            permissionService = tag.MemoryBanks[memoryBankIndex].Data.GetUInt32(permissionServiceIndex);

            if (isInitLocalMemoryBanks)
            {
                tag.MemoryBanks = null;
            }

            return permissionService;
        }

        /// <summary>
        /// Builds a fresh NFC1 tag from its identification registers and selects the matching
        /// configuration. It runs the CRC validator over that configuration's quasi-constant and
        /// frequently-changing allocations, and both must pass for CrcIsCorrect. Every failure
        /// throws -1, so a returned tag always has CrcIsCorrect set. Progress moves to 10 and then
        /// 15.
        /// </summary>
        private Nfc1Tag ReadDeviceIdentificationNFC1()
        {
            var destTag = new Nfc1Tag();
            var operations = new LowLevelOperationsNfc1(_reader);
            var tagEcgOperations = new TagOperationsNfc1(_reader, ProgressChange, _configurationService, _persistenceService);


            ProgressChange.Invoke(this, 10);
            //add crccheck for identification registers
            bool deviceIdentificationRegistersCrcCheck = operations.ReadDeviceIdentificationRegisters(destTag);
            if (!deviceIdentificationRegistersCrcCheck)
            {
                destTag.DeviceIdentificationRegistersNfc1 = new DeviceIdentificationRegistersNfc1(); //for unit test
                throw new OperationFailedException("ReadDeviceIdentification failed.", -1);
            }

            //create device identificator
            EcgSelector deviceIdentifier = new EcgSelector(destTag.DeviceIdentificationRegistersNfc1.Gtin,
                                                           destTag.DeviceIdentificationRegistersNfc1.FwMajorVersion,
                                                           destTag.DeviceIdentificationRegistersNfc1.HwMajorVersion);

            //select device configuration to retrieve database informations about bank structure
            IConfiguration configuration = tagEcgOperations.SelectConfiguration(deviceIdentifier);

            ProgressChange.Invoke(this, 15);

            var checkedNfc1 = true;
            checkedNfc1 &= Nfc1.CrcValidator.CalculateAndWriteCrc(configuration.PropertyDictonary, ConfigurationService.DataModel.Allocation.Type.QUASI_CONSTANT);
            checkedNfc1 &= Nfc1.CrcValidator.CalculateAndWriteCrc(configuration.PropertyDictonary, ConfigurationService.DataModel.Allocation.Type.FREQUENTLY_CHANGING);


            destTag.CrcIsCorrect = checkedNfc1;

            if (!checkedNfc1)
            {
                throw new OperationFailedException("CrcValidator failed.", -1);
            }

            return destTag;
        }

        /// <summary>
        /// Reads the identification registers and TOC of the tag on the reader into a new NFC2 tag,
        /// with progress 10, 15 and 30. It throws -1 on a failed read or a bad CRC in either block.
        /// Memory banks are left unread, so password and permission reads on this tag load single
        /// banks on demand.
        /// </summary>
        private Nfc2Tag ReadDeviceIdentification()
        {
            var destTag = new Nfc2Tag();
            var operations = new LowLevelOperations(_reader);


            ProgressChange.Invoke(this, 10);
            //add crccheck for identification registers
            bool deviceIdentificationRegistersCrcCheck = operations.ReadDeviceIdentificationRegisters(destTag);
            if (!deviceIdentificationRegistersCrcCheck)
            {
                destTag.TableOfContent = new TableOfContent(); //for unit test
                throw new OperationFailedException("ReadDeviceIdentification failed.", -1);
            }

            ProgressChange.Invoke(this, 15);
            //add crccheck for table of content
            bool blockLockBitsCheck = operations.ReadTableOfContent(destTag);

            if (!blockLockBitsCheck)
            {
                throw new OperationFailedException("ReadDeviceIdentification failed.", -1);
            }

            ProgressChange.Invoke(this, 30);

            if (destTag.DeviceIdentificationRegisters.CrcIsCorrect && destTag.TableOfContent.CrcIsCorrect)
                return destTag;
            else
                throw new OperationFailedException("ReadDeviceIdentification failed.", -1);
        }

        /// <summary>
        /// Runs four steps in fixed order, each throwing -1 on failure: serial number, access codes
        /// that open the structure for reading, full read, then block-lock bits. Progress goes 10,
        /// 20, 30, 50. The reader's serial is recorded right after the serial read.
        /// </summary>
        private Nfc3Tag ReadNFC3Tag()
        {
            var destTag = new Nfc3Tag();
            var passwordGeneratingServiceNfc3 = new PasswordGeneratingServiceNfc3(_cryptographyService);
            var operations = new LowLevelOperationsNfc3(_reader, passwordGeneratingServiceNfc3);

            ProgressChange.Invoke(this, 10);
            operations.ReadSerialNumber(destTag);
            destTag.NfcTagSerial = _reader.NfcTagSerial;
            if (destTag.TagSerialNumber == null)
            {
                destTag.TagSerialNumber = new ByteArray(); //for unit test
                throw new OperationFailedException("ReadSerialNumber failed.", -1);
            }

            ProgressChange.Invoke(this, 20);

            //present passwords to get permissions to access to the structure
            bool isAccessPresented = operations.PresentAccessCodes(destTag);
            if (!isAccessPresented)
            {
                throw new OperationFailedException("PresentAccessCodes failed.", -1);
            }

            ProgressChange.Invoke(this, 30);

            //readall
            bool isReadSuccess = operations.Read(destTag);

            if (!isReadSuccess)
            {
                throw new OperationFailedException("Read failed.", -1);
            }

            ProgressChange.Invoke(this, 50);

            bool blockLockBitsCheck = operations.ReadBlockLock(destTag);
            if (!blockLockBitsCheck)
            {
                throw new OperationFailedException("ReadBlockLock failed.", -1);
            }

            return destTag;
        }

        /// <summary>
        /// A paste needs equal GTIN and firmware major. Hardware major is not compared, and a
        /// mismatch is logged and returns false.
        /// </summary>
        private bool IsPasteOperationPossible(Nfc2Tag sourceTag, Nfc2Tag destTag)
        {
            Logger.Trace("IsPasteOperationPossible started");
            if (destTag.DeviceIdentificationRegisters.Gtin != sourceTag.DeviceIdentificationRegisters.Gtin)
            {
                Logger.Error("IsPasteOperationPossible Gtin not matching");
                return false;
            }

            else if (destTag.DeviceIdentificationRegisters.FwMajorVersion != sourceTag.DeviceIdentificationRegisters.FwMajorVersion)
            {
                Logger.Error("IsPasteOperationPossible FW version not matching");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same GTIN and firmware rule as the NFC2 overload, applied to the NFC3 content fields.
        /// </summary>
        private bool IsPasteOperationPossible(Nfc3Tag sourceTag, Nfc3Tag destTag)
        {
            Logger.Trace("IsPasteOperationPossible started");
            if (destTag.TagContent.Gtin.Value != sourceTag.TagContent.Gtin.Value)
            {
                Logger.Error("IsPasteOperationPossible Gtin not matching");
                return false;
            }
            else if (destTag.TagContent.FW.Value != sourceTag.TagContent.FW.Value)
            {
                Logger.Error("IsPasteOperationPossible FW version not matching");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Selects copyable banks by comparing TOC entries of source and destination, then copies,
        /// patches passwords and programs them.
        /// </summary>
        private void CopyMemoryBanks(Nfc2Tag sourceTag, Nfc2Tag destTag, byte[] oldMasterPassword,
                                        byte[] masterPassword = null, byte[] servicePassword = null
                                        , byte[] masterPasswordEncrypted = null, byte[] servicePasswordEncrypted = null)
        {
            Logger.Trace("CopyMemoryBanks started");
            var memoryBankIndexList = GetMemoryBanksToCopy(sourceTag, destTag);
            CopyMemoryBanks(sourceTag, destTag, memoryBankIndexList
                            , oldMasterPassword, masterPassword, servicePassword, masterPasswordEncrypted, servicePasswordEncrypted);
        }

        /// <summary>
        /// Puts the source content onto the destination tag and writes it. No configuration is
        /// passed, so the backend result is reported without one.
        /// </summary>
        private void CopyTagContent(Nfc3Tag sourceTag, Nfc3Tag destTag)
        {
            Logger.Trace("CopyTagContent started");
            destTag.TagContent = sourceTag.TagContent;

            ProgrammNfc3Device(destTag);
        }
        /// <summary>
        /// Walks the source TOC and tests the destination entry at the same position, so both TOCs
        /// are expected to list banks in the same order. For example, equal TOCs where entry 0 is
        /// excluded and entry 3 is paged give every index except 0 and 3.
        /// </summary>
        private List<int> GetMemoryBanksToCopy(Nfc2Tag sourceTag, Nfc2Tag destTag)
        {
            var memoryBankIndexList = new List<int>(10);

            for (int iTocEntry = 0; iTocEntry < sourceTag.TableOfContent.ContentTable.Count; ++iTocEntry)
            {
                if (IsMemoryBankCopyPossible(sourceTag.TableOfContent.ContentTable[iTocEntry], destTag.TableOfContent.ContentTable[iTocEntry]))
                    memoryBankIndexList.Add(iTocEntry);
            }

            return memoryBankIndexList;
        }

        /// <summary>
        /// Clones each selected source bank into the destination and patches passwords into the
        /// bank found by RetrievePageIndex. It then programs the selected banks with progress
        /// starting at 30. When that bank sits at index 2, the encrypted source master and service
        /// passwords go to offsets 0 and 4. At any other index, 0..3 take the destination's
        /// previous decrypted master, 4..7 the new one with its confirmation byte at 8, and the
        /// service password goes to offset 12.
        /// </summary>
        private void CopyMemoryBanks(Nfc2Tag sourceTag, Nfc2Tag destTag, List<int> memoryBankIndexList, byte[] oldMasterPassword,
                                     byte[] masterPassword, byte[] servicePassword, byte[] masterPasswordEncrypted, byte[] servicePasswordEncrypted)
        {
            // Has effect only when the destination has no banks yet; an existing list is kept with
            // its current length.
            CreateDestMemoryBankList(destTag, sourceTag.MemoryBanks.Count);

            foreach (var iTocEntry in memoryBankIndexList)
            {
                destTag.MemoryBanks[iTocEntry] = sourceTag.MemoryBanks[iTocEntry].Clone();
            }

            int pageIdx = RetrievePageIndex(destTag);

            if (masterPassword != null) // copy master password to the right places
            {
                destTag.MemoryBanks[pageIdx].Data[0] = pageIdx == 2 ? masterPasswordEncrypted[0] : oldMasterPassword[0];
                destTag.MemoryBanks[pageIdx].Data[1] = pageIdx == 2 ? masterPasswordEncrypted[1] : oldMasterPassword[1];
                destTag.MemoryBanks[pageIdx].Data[2] = pageIdx == 2 ? masterPasswordEncrypted[2] : oldMasterPassword[2];
                destTag.MemoryBanks[pageIdx].Data[3] = pageIdx == 2 ? masterPasswordEncrypted[3] : oldMasterPassword[3];
                if (pageIdx != 2)
                {
                    destTag.MemoryBanks[pageIdx].Data[4] = masterPassword[0];
                    destTag.MemoryBanks[pageIdx].Data[5] = masterPassword[1];
                    destTag.MemoryBanks[pageIdx].Data[6] = masterPassword[2];
                    destTag.MemoryBanks[pageIdx].Data[7] = masterPassword[3];
                    // The confirmation byte is a sum of bytes, so the order used to rebuild the
                    // uint does not change it.
                    var masterPasswordUint = BitConverter.ToUInt32(new byte[] { masterPassword[3], masterPassword[2], masterPassword[1], masterPassword[0] }, 0);
                    destTag.MemoryBanks[pageIdx].Data[8] = (byte)GetConfirmationByteOf(masterPasswordUint);
                }

            }
            if (servicePassword != null) // copy service password to the right places
            {
                int offset = pageIdx == 2 ? 4 : 12;
                destTag.MemoryBanks[pageIdx].Data[offset] = pageIdx == 2 ? servicePasswordEncrypted[0] : servicePassword[0];
                destTag.MemoryBanks[pageIdx].Data[offset + 1] = pageIdx == 2 ? servicePasswordEncrypted[1] : servicePassword[1];
                destTag.MemoryBanks[pageIdx].Data[offset + 2] = pageIdx == 2 ? servicePasswordEncrypted[2] : servicePassword[2];
                destTag.MemoryBanks[pageIdx].Data[offset + 3] = pageIdx == 2 ? servicePasswordEncrypted[3] : servicePassword[3];
                if (pageIdx != 2)
                {
                    var servicePasswordUint = BitConverter.ToUInt32(new byte[] { servicePassword[3], servicePassword[2], servicePassword[1], servicePassword[0] }, 0);
                    destTag.MemoryBanks[pageIdx].Data[16] = (byte)GetConfirmationByteOf(servicePasswordUint);
                }
            }

            ProgrammDevice(destTag, memoryBankIndexList, 30);
        }

        /// <summary>
        /// Sums the four bytes of password and halves the sum with integer division. For example,
        /// 0x01020304 has bytes summing to 10, giving 5. The byte order from GetBytes does not
        /// affect the sum.
        /// </summary>
        public int GetConfirmationByteOf(uint password)
        {
            int confirmationByte = 0;
            var data = BitConverter.GetBytes(password);
            foreach (var dataByte in data) // sum
            {
                confirmationByte += dataByte;
            }
            confirmationByte /= 2; // / 2
            return confirmationByte;
        }

        /// <summary>
        /// Returns the TOC index of bank 27, falling back to bank 50, or -1 when neither exists.
        /// Unlike the password readers, it never looks at bank 29.
        /// </summary>
        private int RetrievePageIndex(Nfc2Tag tag)
        {
            int pageIdx = GetMemoryBankIndex(tag, 27); // Legacy Configuration++ bank index
            if (pageIdx < 0)
            {
                //memory bank containg the new passwords if the
                //device was previously reworked with old programmer

                if (pageIdx < 0)
                {
                    pageIdx = GetMemoryBankIndex(tag, 50); //oldPasswordBank
                }
            }

            return pageIdx;
        }

        /// <summary>
        /// Creates memoryBanksCount null slots only when the tag has no list, so callers can assign
        /// banks by index. For example, count 3 gives [null, null, null].
        /// </summary>
        private void CreateDestMemoryBankList(Nfc2Tag destTag, int memoryBanksCount)
        {
            if (destTag.MemoryBanks == null)
            {
                destTag.MemoryBanks = new List<MemoryBank>(memoryBanksCount);
                for (int index = 0; index < memoryBanksCount; ++index)
                    destTag.MemoryBanks.Add(null);
            }
        }

        /// <summary>
        /// A bank is copied only when its id is not excluded, neither entry has any of the low
        /// three MbAttribut bits set, and ids and lengths match. For example, MbAttribut 0x05 gives
        /// 0x05 &amp; 7 = 5, so that bank is skipped, while 0x08 gives 0 and passes this test.
        /// </summary>
        private bool IsMemoryBankCopyPossible(TableOfContent.TocEntry sourceTocEntry, TableOfContent.TocEntry destTocEntry)
        {
            if (_banksIdToExclude.Contains((byte)sourceTocEntry.MpcId))
                return false;

            var sourcePagingAttribute = sourceTocEntry.MbAttribut & 7;
            var destPagingAttribute = destTocEntry.MbAttribut & 7;
            if (sourcePagingAttribute != 0 || destPagingAttribute != 0)
                return false;

            if (sourceTocEntry.MpcId != destTocEntry.MpcId)
                return false;

            if (sourceTocEntry.MbLength != destTocEntry.MbLength)
                return false;

            return true;
        }

        /// <summary>
        /// Resolves the tag's configuration through persistence by GTIN, firmware and hardware
        /// major, blocking on SelectDevice. It returns the bank index of each
        /// PropertyFeatureToCheck name present, in list order. Several names in one bank add that
        /// index more than once, and names absent from the configuration are skipped.
        /// </summary>
        public List<int> GetMemoryBankToCheck(Nfc2Tag tag)
        {

            List<int> MemoryBankToCheck = new List<int>();

            EcgSelector deviceIdentifier = new EcgSelector(tag.DeviceIdentificationRegisters.Gtin, tag.DeviceIdentificationRegisters.FwMajorVersion, tag.DeviceIdentificationRegisters.HwMajorVersion);

            EcgDeviceInfo deviceInfo = _persistenceService.SelectDevice(deviceIdentifier).Result;

            EcgTuple tuple = _persistenceService.GetDeviceConfiguration(deviceInfo);

            IConfiguration configuration = _configurationService.SelectConfigurationForSerialNumber(tuple);

            List<EcgProperty> properties = _configurationService.GetConfigurationPropertyForSerialNumber(configuration).ToList();


            foreach (var Prop in PropertyFeatureToCheck)
            {
                EcgProperty property = properties.Where(x => x.PropertyName == Prop).FirstOrDefault();

                if (property != null)
                {
                    MemoryBankToCheck.Add(property.Allocation.MemoryBank);
                }
            }


            return MemoryBankToCheck;
        }

        /// <summary>
        /// Names whose memory banks are CRC-checked for NFC2 in IsTagValid. It is a public static
        /// list, so any change affects every instance.
        /// </summary>
        public static List<string> PropertyFeatureToCheck = new List<string>()
        {
            "ConstLum-0:Command-ClmEnable",
            "Astro-1:Control-AstroEnable",
            "Astro-2:Control-AstroEnable",
            "Bank1:VendorSpecificContent",
            "Bank1:ContentFormatVersion",
            "Info-0:LampOperationCounter",
            "ValData206-0:MonitoringDataContent",
            "TF-0:Enable",
            "OTConfig-1:DefaultOpCurrent",
            "OTConfig-3:DefaultOpCurrent",
            "PwmConfig-0:DefaultOpCurrent"
        };

        /// <summary>
        /// Names read back as uint rather than ulong by ReadPropertyValue, covering password,
        /// confirmation, counter and permission fields.
        /// </summary>
        public static List<string> UintPropertyPwd = new List<string>()
        {
            "MSK-0:MasterPwdConfirm",
            "MSK-0:MasterPwdStatusInfo",
            "MSK-0:MasterPwdStatusInfo-Unused",
            "MSK-0:MasterPwdUnlockCounter",
            "MSK-0:MasterPwdErrorCounter",
            "MSK-0:ServicePwd",
            "MSK-0:ServicePwdConfirm",
            "MSK-0:ServicePwdStatusInfo",
            "MSK-0:ServicePwdStatusInfo-Unused",
            "MSK-0:ServicePwdUnlockCounter",
            "MSK-0:ServicePwdErrorCounter",
            "MSK-0:PermUser",
            "MSK-0:PermService",
            "PwmConfig-0:MasterPwd",
            "Pwd1-1:Password",
            "BIO-0:MasterPwd",
            "Pwd1-1:EncryptedPassword",
            "MSK-0:NewMasterPwd",
            "Pwd1-1:NewPassword",
            "Pwd1-1:PwdConfirm",
            "Pwd1-1:PwdStatusInfoCopy-PwdSet",
            "Pwd2-1:PwdStatusInfoCopy-PwdSet",
            "Pwd2-1:NewPassword",
            "BIO-0:ServicePwd",
            "Pwd2-1:EncryptedPassword",
            "Pwd2-1:PwdConfirmation",
            "PwmConfig-0:PermUser",
            "PwmConfig-0:PermService",
            "PwmConfig-0:ServicePwd"
        };
    }
}
