/*
 * Contract for computing MD5 hashes and decrypting a password-protected stream.
 */
using System.IO;

namespace Syrovio.TFTBackend.CryptographyService.Contracts
{
    public interface ICryptographyService
    {
        byte[] ComputeMD5Hash(byte[] data);

        Stream Decrypt(MemoryStream encryptedStream, string password);
    }
}
