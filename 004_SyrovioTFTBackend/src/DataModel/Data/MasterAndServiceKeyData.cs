/*
 * Exposes the master and service passwords, their confirmations, status values, unlock and error
 * counters, and the user and service permission values. Each one is backed by an ECG property
 * value named in its field's mapping attribute. Nothing in this class assigns those fields, so
 * they must be set before any property is read or written. Each property reads or writes the
 * field's IntValue, and the password properties cast between int and uint. The encrypted password
 * getters fall back to the plain password field. The feature-status properties at the end are
 * separate state that is not tied to any ECG value.
 */
using MvvmCross.Plugins.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;


namespace Syrovio.TFTBackend.DataModel.Data;


public class MasterAndServiceKeyData : FeatureImpl, IMasterAndServiceKeyData
{
    /// <summary>
    /// The plain master password field is also the fallback source for EncryptedMasterPassword.
    /// </summary>
    [EcgMapping("MSK-0:MasterPwd", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _masterPassword;

    /// <summary>
    /// This field can resolve to NotFoundEcgProperty, and GetEncryptedMasterPassword checks for
    /// that case.
    /// </summary>
    [EcgMapping("BIO-0:MasterPwd", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _encryptedMasterPassword;

    [EcgMapping("MSK-0:NewMasterPwd", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _newMasterPassword;

    [EcgMapping("MSK-0:MasterPwdConfirm", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _newMasterPasswordConfirmation;

    [EcgMapping("MSK-0:MasterPwdStatusInfo", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _masterPasswordStatusInformation;

    [EcgMapping("MSK-0:MasterPwdUnlockCounter", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _masterPasswordUnlockCounter;

    [EcgMapping("MSK-0:MasterPwdErrorCounter", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _masterPasswordErrorCounter;

    [EcgMapping("MSK-0:ServicePwd", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _servicePassword;

    [EcgMapping("BIO-0:ServicePwd", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _encryptedServicePassword;

    [EcgMapping("MSK-0:ServicePwdConfirm", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _servicePasswordConfirmation;

    [EcgMapping("MSK-0:ServicePwdStatusInfo", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _servicePasswordStatusInformation;

    [EcgMapping("MSK-0:ServicePwdUnlockCounter", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _servicePasswordUnlockCounter;

    [EcgMapping("MSK-0:ServicePwdErrorCounter", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _servicePasswordErrorCounter;

    [EcgMapping("MSK-0:PermUser", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _permissionsUser;

    [EcgMapping("MSK-0:PermService", readAndWriteOnlyForNFC: false)]
    private IEcgPropertyValue _permissionsService;

    /// <summary>
    /// In the default unchecked context, uint values above int.MaxValue wrap on the way in and are
    /// restored on the way out, so 0xFFFFFFFF is stored as -1 and read back as 4294967295.
    /// </summary>
    public uint MasterPassword
    {
        get => (uint)_masterPassword.IntValue;
        set => _masterPassword.IntValue = (int)value;
    }

    /// <summary>
    /// When the BIO mapping was not found, the plain master password is returned instead, so
    /// callers always get a value.
    /// </summary>
    private uint GetEncryptedMasterPassword()
    {
        if (_encryptedMasterPassword is NotFoundEcgProperty)
            return (uint)_masterPassword.IntValue;
        return (uint)_encryptedMasterPassword.IntValue;
    }

    public uint EncryptedMasterPassword => GetEncryptedMasterPassword();

    public uint NewMasterPassword
    {
        get => (uint)_newMasterPassword.IntValue;
        set => _newMasterPassword.IntValue = (int)value;
    }

    public int NewMasterPasswordConfirmation
    {
        get => _newMasterPasswordConfirmation.IntValue;
        set => _newMasterPasswordConfirmation.IntValue = value;
    }

    public int MasterPasswordStatusInformation
    {
        get => _masterPasswordStatusInformation.IntValue;
        set => _masterPasswordStatusInformation.IntValue = value;
    }

    public int MasterPasswordUnlockCounter
    {
        get => _masterPasswordUnlockCounter.IntValue;
        set => _masterPasswordUnlockCounter.IntValue = value;
    }

    public int MasterPasswordErrorCounter
    {
        get => _masterPasswordErrorCounter.IntValue;
        set => _masterPasswordErrorCounter.IntValue = value;
    }

    public uint ServicePassword
    {
        get => (uint)_servicePassword.IntValue;
        set => _servicePassword.IntValue = (int)value;
    }

    /// <summary>
    /// Same fallback as for the master password: the plain service password is returned when the
    /// encrypted mapping is NotFoundEcgProperty.
    /// </summary>
    private uint GetEncryptedServicePassword()
    {
        if (_encryptedServicePassword is NotFoundEcgProperty)
            return (uint)_servicePassword.IntValue;
        return (uint)_encryptedServicePassword.IntValue;
    }

    public uint EncryptedServicePassword => GetEncryptedServicePassword();
        

    public int ServicePasswordConfirmation
    {
        get => _servicePasswordConfirmation.IntValue;
        set => _servicePasswordConfirmation.IntValue = value;
    }

    public int ServicePasswordStatusInformation
    {
        get => _servicePasswordStatusInformation.IntValue;
        set => _servicePasswordStatusInformation.IntValue = value;
    }

    public int ServicePasswordUnlockCounter
    {
        get => _servicePasswordUnlockCounter.IntValue;
        set => _servicePasswordUnlockCounter.IntValue = value;
    }

    public int ServicePasswordErrorCounter
    {
        get => _servicePasswordErrorCounter.IntValue;
        set => _servicePasswordErrorCounter.IntValue = value;
    }

    public int PermissionsUser
    {
        get => _permissionsUser.IntValue;
        set => _permissionsUser.IntValue = value;
    }

    public int PermissionsService
    {
        get => _permissionsService.IntValue;
        set => _permissionsService.IntValue = value;
    }

    public MasterAndServiceKeyData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger,
        configurationService)
    {
    }

    #region IFeatureStatus

    /// <summary>
    /// These status properties are plain auto-properties, so nothing here keeps them in step with
    /// the password values.
    /// </summary>
    public bool IsAvailable { get; set; }

    public ProtectionLock Lock { get; set; }

    public bool IsSelectedToBeProgrammed { get; set; }

    public FeatureStatus Status { get; set; }

    #endregion
}
