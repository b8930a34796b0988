/*
 * Every member is a long property. IsPwmConfig and the two encrypted passwords can only be read.
 * The master and service passwords can be set, each alongside a new value and a confirmation, and
 * so can both permission values.
 */
namespace Syrovio.TFTBackend.DataModel.Data.Contracts
{
    /// <summary>
    /// The password and permission fields of the device on the reader.
    /// </summary>
    public interface IMasterAndServiceKeyData
    {
        long IsPwmConfig { get; }
        long MasterPassword { get; set; }
        long EncryptedMasterPassword { get; }
        long NewMasterPassword { get; set; }
        long NewMasterPasswordConfirmation { get; set; }
        long ServicePassword { get; set; }
        long EncryptedServicePassword { get; }
        long NewServicePassword { get; set; }
        long ServicePasswordConfirmation { get; set; }
        long PermissionsUser { get; set; }
        long PermissionsService { get; set; }
    }
}
