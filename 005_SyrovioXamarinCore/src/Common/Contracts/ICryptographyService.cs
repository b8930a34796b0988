/*
 * Provides MD5 and SHA-1 hashing, plus password-keyed encryption and decryption of byte arrays.
 * MD5 also has a string overload.
 */
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface ICryptographyService
    {
        string ComputeMd5(string input);

        byte[] ComputeMd5(byte[] input);

        byte[] ComputeSha1(byte[] input);

        byte[] Encrypt(byte[] dataToEncrypt, string encryptionPassword);

        byte[] Decrypt(byte[] encryptedData, string encryptionPassword);
    }
}
