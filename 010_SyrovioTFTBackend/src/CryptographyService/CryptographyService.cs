using System.IO;
using System.Security.Cryptography;
using System.Text;
using Syrovio.TFTBackend.CryptographyService.Contracts;

namespace Syrovio.TFTBackend.CryptographyService
{
    /// <summary>
    /// MD5 hashes, and decryption of encrypted configuration files in the scheme the app's other cryptography service
    /// uses: AES with key and IV derived from the password (PBKDF2 over the same salt).
    /// </summary>
    public class CryptographyService : ICryptographyService
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        public byte[] ComputeMD5Hash(byte[] data)
        {
            return MD5.HashData(data);
        }

        public Stream Decrypt(MemoryStream encryptedStream, string password)
        {
            using (var aes = Aes.Create())
            {
#pragma warning disable SYSLIB0041
                var key = new Rfc2898DeriveBytes(password, Salt);
#pragma warning restore SYSLIB0041
                aes.Key = key.GetBytes(aes.KeySize / 8);
                aes.IV = key.GetBytes(aes.BlockSize / 8);
                return new MemoryStream(aes.DecryptCbc(encryptedStream.ToArray(), aes.IV));
            }
        }
    }
}
