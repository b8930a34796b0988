/*
 * Turns a byte array into a password string for NFC3 tags.
 */
namespace Syrovio.TFTBackend.Nfc3.Tag.Services.Contracts
{
    public interface IPasswordGeneratingServiceNfc3
    {
        string GeneratePassword(byte[] data);
    }
}
