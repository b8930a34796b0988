/*
 * Hashes with MD5 and SHA-1 and encrypts with a password. Encrypt and Decrypt both build their
 * cipher through GetAlgorithm from the password and a fixed static salt, so one password gives one
 * key and IV, and Decrypt reverses Encrypt. InMemoryCrypt then streams the data through the
 * transform into memory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.Shared.Common.Services
{
    public class CryptographyService : ICryptographyService
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        /// <summary>
        /// Created once and reused by every call; DroidSetup registers this class as a singleton,
        /// so all callers share these instances.
        /// </summary>
        private readonly HashAlgorithm _md5HashAlgorithm;
        private readonly HashAlgorithm _sha1HashAlgorithm;

        public CryptographyService()
        {
            _md5HashAlgorithm = MD5.Create();
            _sha1HashAlgorithm = SHA1.Create();
        }

        public string ComputeMd5(string input)
        {
            var bytes = Encoding.Default.GetBytes(input);
            // The 16-byte hash becomes 32 uppercase hex characters once BitConverter's dashes are
            // removed, so "0A-1B-..." becomes "0A1B...".
            return BitConverter.ToString(ComputeMd5(bytes)).Replace("-", string.Empty);
        }

        public byte[] ComputeMd5(byte[] input)
        {
            return _md5HashAlgorithm.ComputeHash(input);
        }

        public byte[] ComputeSha1(byte[] input)
        {
            return _sha1HashAlgorithm.ComputeHash(input);
        }

        public byte[] Encrypt(byte[] dataToEncrypt, string encryptionPassword)
        {
            var algorithm = GetAlgorithm(encryptionPassword);
            // Null gives an empty array, whereas empty input still encrypts to one 16-byte padding
            // block.
            if (dataToEncrypt == null)
                return new byte[0];

            byte[] result;
            using (var encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
            {
                result = InMemoryCrypt(dataToEncrypt, encryptor);
            }
            return result;
        }

        public byte[] Decrypt(byte[] encryptedData, string encryptionPassword)
        {
            var algorithm = GetAlgorithm(encryptionPassword);
            if (encryptedData == null)
                return new byte[0];

            byte[] result;
            using (var decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
            {
                result = InMemoryCrypt(encryptedData, decryptor);
            }
            return result;
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            var memoryStream = new MemoryStream();
            using (Stream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
            {
                cryptoStream.Write(data, 0, data.Length);
            }
            // Disposing the CryptoStream writes the final padded block, so ToArray must follow the
            // using block; MemoryStream.ToArray still works after the stream is closed.
            return memoryStream.ToArray();
        }

        private static RijndaelManaged GetAlgorithm(string encryptionPassword)
        {
            var keyGenerator = new Rfc2898DeriveBytes(encryptionPassword, Salt);
            var algorithm = new RijndaelManaged();
            // The default 256-bit key and 128-bit block give 32 key bytes and 16 IV bytes, and the
            // IV is the next derived bytes after the key.
            var keySize = algorithm.KeySize / 8;
            var blockSize = algorithm.BlockSize / 8;
            algorithm.Key = keyGenerator.GetBytes(keySize);
            algorithm.IV = keyGenerator.GetBytes(blockSize);
            return algorithm;
        }
    }
}
