/*
 * Validates and manages master, OEM key and service passwords, all passed as uint, and maps a
 * feature permission index to a ProtectionLock. Device and family programming have separate manage
 * calls, and the family calls also take the EcgProperty list. Every manage call except
 * SetServicePasswordForDeviceProgramming takes the NFC tag type.
 */
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using System.Collections.Generic;

namespace Syrovio.TFTBackend.KeyService.Contracts
{
    public interface IKeyService
    {
        bool IsDevicePasswordProtected { get; }
        bool ValidateMasterPassword(uint masterPassword);
        bool ValidateOemKeyPassword(uint masterPassword);
        bool ValidateServicePassword(uint servicePassword);
        byte[] RetrieveMasterPassword(uint encryptedMasterPassword);
        byte[] RetrieveServicePassword(uint encryptedServicePassword);

        /// <summary>
        /// Master password changes take both the old and the new password, while service password
        /// changes take only the new one.
        /// </summary>
        void ManageMasterPasswordForDeviceProgramming(uint oldPassword, uint newPassword, NfcTagType nfcTagType);
        void ManageMasterPasswordForDeviceFamilyProgramming(uint oldPassword, uint newPassword, List<EcgProperty> properties, NfcTagType nfcTagType);
        void ManageServicePasswordForDeviceProgramming(uint newPassword, NfcTagType nfcTagType);
        void ManageServicePasswordForDeviceFamilyProgramming(uint newPassword, List<EcgProperty> properties, NfcTagType nfcTagType);
        void SetServicePasswordForDeviceProgramming(uint servicePassword); //for device passwords need to be set per instance

        bool HasMasterPassword();
        bool HasServicePassword();

        bool IsPWMConfig();
        bool IsPWMCorrupted();

        ProtectionLock GetProtectionLock(int permissionIndex);
    }
}
