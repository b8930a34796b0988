/*
 * Exposes master and service passwords, their confirmations, status words, unlock and error
 * counters, and user and service permission words as long properties backed by IEcgPropertyValue
 * fields. Each field carries an EcgMapping attribute naming one device property, and some add
 * further names from other property groups. Nothing in this class assigns the fields, so they must
 * hold values before any accessor runs. Getters keep only the low 32 bits of the stored value, and
 * setters write back through Convert.ToUInt64. Three getters treat a NotFoundEcgProperty instance
 * as a property the device lacks.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class MasterAndServiceKeyData : FeatureImpl, IMasterAndServiceKeyData
    {
        #region Master password

        /// <summary>
        /// Tests whether the PwmConfig master-password property exists, not what it holds: 1 when
        /// present, 0 when the field is a NotFoundEcgProperty.
        /// </summary>
        private uint GetPwmConfigMasterPassword()
        {
            if (_isPwmConfig is NotFoundEcgProperty) return 0;
            return 1;
        }

        public long IsPwmConfig {
            get 
            {
                return GetPwmConfigMasterPassword();
            }
        }

        /// <summary>
        /// Mapped from MSK-0:MasterPwd, with PwmConfig-0:MasterPwd and Pwd1-1:Password also listed
        /// on the attribute.
        /// </summary>
        [EcgMapping("MSK-0:MasterPwd", false, new string[] {"PwmConfig-0:MasterPwd", "Pwd1-1:Password"})]
        private IEcgPropertyValue _masterPassword;

        public long MasterPassword { 
            // The uint cast keeps only the low 32 bits in an unchecked context, so a stored
            // 0x1_0000_0007 reads back as 7.
            get { return (uint)_masterPassword.IntValue; }  
            // Convert.ToUInt64 throws OverflowException for a negative long, so callers must pass
            // 0 or more.
            set { _masterPassword.IntValue = System.Convert.ToUInt64(value); }
        }


        /// <summary>
        /// Only checked for presence by GetPwmConfigMasterPassword; no property in this class reads
        /// its value.
        /// </summary>
        [EcgMapping("PwmConfig-0:MasterPwd", false)]
        private IEcgPropertyValue _isPwmConfig;

        /// <summary>
        /// When _encryptedMasterPassword is a NotFoundEcgProperty, the plain master password is
        /// returned instead, so callers always get a number. Both paths keep only the low 32 bits.
        /// </summary>
        private long GetEncryptedMasterPassword()
        {
            if (_encryptedMasterPassword is NotFoundEcgProperty) return (uint)_masterPassword.IntValue;
            return (uint)_encryptedMasterPassword.IntValue;
        }

        public long EncryptedMasterPassword {
            get
            {
                return GetEncryptedMasterPassword();
            }
        }

        [EcgMapping("BIO-0:MasterPwd", false, new string[] { "Pwd1-1:EncryptedPassword" })]
        private IEcgPropertyValue _encryptedMasterPassword;

        /// <summary>
        /// The new password, its confirmation, the status words and the counters below all follow
        /// the same pattern: truncate to uint on read, Convert.ToUInt64 on write.
        /// </summary>
        [EcgMapping("MSK-0:NewMasterPwd", false, new string[] { "Pwd1-1:NewPassword" })]
        private IEcgPropertyValue _newMasterPassword;

        public long NewMasterPassword {
            get { return (uint)_newMasterPassword.IntValue; }
            set { _newMasterPassword.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:MasterPwdConfirm", false, new string[] { "Pwd1-1:PwdConfirm" })]
        private IEcgPropertyValue _newMasterPasswordConfirmation;

        public long NewMasterPasswordConfirmation {
            get { return (uint)_newMasterPasswordConfirmation.IntValue; }
            set { _newMasterPasswordConfirmation.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:MasterPwdStatusInfo", false)]
        private IEcgPropertyValue _masterPasswordStatusInformation;
        public long MasterPasswordStatusInformation {
            get { return (uint)_masterPasswordStatusInformation.IntValue; }
            set { _masterPasswordStatusInformation.IntValue = System.Convert.ToUInt64(value); }
        }

        /// <summary>
        /// The two per-slot status copies each map a single name, with no further names listed.
        /// </summary>
        [EcgMapping("Pwd1-1:PwdStatusInfoCopy-PwdSet", false)]
        private IEcgPropertyValue _masterPasswordPW1StatusInformation;
        public long MasterPasswordPW1StatusInformation {
            get { return (uint)_masterPasswordPW1StatusInformation.IntValue; }
            set { _masterPasswordPW1StatusInformation.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("Pwd2-1:PwdStatusInfoCopy-PwdSet", false)]
        private IEcgPropertyValue _masterPasswordPW2StatusInformation;
        public long MasterPasswordPW2StatusInformation {
            get { return (uint)_masterPasswordPW2StatusInformation.IntValue; }
            set { _masterPasswordPW2StatusInformation.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:MasterPwdUnlockCounter", false)]
        private IEcgPropertyValue _masterPasswordUnlockCounter;
        public long MasterPasswordUnlockCounter {
            get { return (uint)_masterPasswordUnlockCounter.IntValue; }
            set { _masterPasswordUnlockCounter.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:MasterPwdErrorCounter", false)] 
        private IEcgPropertyValue _masterPasswordErrorCounter;
        public long MasterPasswordErrorCounter {
            get { return (uint)_masterPasswordErrorCounter.IntValue; }
            set { _masterPasswordErrorCounter.IntValue = System.Convert.ToUInt64(value); }
        }

        #endregion

        #region Service password

        /// <summary>
        /// The service password mirrors the master password's mapping shape, with Pwd2-1 in place
        /// of Pwd1-1.
        /// </summary>
        [EcgMapping("MSK-0:ServicePwd", false, new string[] { "PwmConfig-0:ServicePwd", "Pwd2-1:Password" })]
        private IEcgPropertyValue _servicePassword;

        public long ServicePassword {
            get { return (uint)_servicePassword.IntValue; }
            set { _servicePassword.IntValue = System.Convert.ToUInt64(value); }
        }

        /// <summary>
        /// Unlike _newMasterPassword, only Pwd2-1:NewPassword is mapped, with no MSK-0 name.
        /// </summary>
        [EcgMapping("Pwd2-1:NewPassword", false)]
        private IEcgPropertyValue _newServicePassword;
        public long NewServicePassword {
            get { return (uint)_newServicePassword.IntValue; }
            set { _newServicePassword.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("BIO-0:ServicePwd", false, new string[] { "Pwd2-1:EncryptedPassword" })]
        private IEcgPropertyValue _encryptedServicePassword;

        /// <summary>
        /// Same fallback as GetEncryptedMasterPassword: the plain service password stands in when
        /// the encrypted field is a NotFoundEcgProperty.
        /// </summary>
        private long GetEncryptedServicePassword()
        {
            if (_encryptedServicePassword is NotFoundEcgProperty) return (uint)_servicePassword.IntValue;
            return (uint)_encryptedServicePassword.IntValue;
        }

        public long EncryptedServicePassword {
            get
            {
                return GetEncryptedServicePassword();
            }
        }

        [EcgMapping("MSK-0:ServicePwdConfirm", false, new string[] { "Pwd2-1:PwdConfirmation" })]
        private IEcgPropertyValue _servicePasswordConfirmation;
        public long ServicePasswordConfirmation {
            get { return (uint)_servicePasswordConfirmation.IntValue; }
            set { _servicePasswordConfirmation.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:ServicePwdStatusInfo", false)]
        private IEcgPropertyValue _servicePasswordStatusInformation;
        public long ServicePasswordStatusInformation {
            get { return (uint)_servicePasswordStatusInformation.IntValue; }
            set { _servicePasswordStatusInformation.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:ServicePwdUnlockCounter", false)]
        private IEcgPropertyValue _servicePasswordUnlockCounter;
        public long ServicePasswordUnlockCounter {
            get { return (uint)_servicePasswordUnlockCounter.IntValue; }
            set { _servicePasswordUnlockCounter.IntValue = System.Convert.ToUInt64(value); }
        }

        [EcgMapping("MSK-0:ServicePwdErrorCounter", false)]
        private IEcgPropertyValue _servicePasswordErrorCounter;
        public long ServicePasswordErrorCounter {
            get { return (uint)_servicePasswordErrorCounter.IntValue; }
            set { _servicePasswordErrorCounter.IntValue = System.Convert.ToUInt64(value); }
        }
        #endregion

        #region Permissions For Users
        /// <summary>
        /// Both permission words map an MSK-0 name first and also list a PwmConfig-0 name, like the
        /// password fields.
        /// </summary>
        [EcgMapping("MSK-0:PermUser", false, new string[] { "PwmConfig-0:PermUser" })]
        private IEcgPropertyValue _permissionsUser;
        public long PermissionsUser {
            get { return (uint)_permissionsUser.IntValue;}
            set { _permissionsUser.IntValue = System.Convert.ToUInt64(value); }
        }

        #endregion

        #region Permissions for Service

        [EcgMapping("MSK-0:PermService", false, new string[] { "PwmConfig-0:PermService" })]
        private IEcgPropertyValue _permissionsService;
        public long PermissionsService {
            get { return (uint)_permissionsService.IntValue; }
            set { _permissionsService.IntValue = System.Convert.ToUInt64(value); }
        }

        #endregion

        /// <summary>
        /// Does no work of its own, and the mapped fields receive no value in this class.
        /// </summary>
        public MasterAndServiceKeyData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {

        }

        /// <summary>
        /// Plain settable state, not derived from any mapped property.
        /// </summary>
        public bool IsAvailable { get; set; }

        public ProtectionLock Lock { get; set; }

        public bool IsSelectedToBeProgrammed { get; set; }

        public FeatureStatus Status { get; set; }
    }
}
