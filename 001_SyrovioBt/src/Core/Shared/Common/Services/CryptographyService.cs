/*
 * Computes MD5 and SHA-1 digests, and encrypts or decrypts byte arrays with Rijndael, whose key
 * and IV are both derived from a password and a fixed salt. Because that derivation is
 * deterministic, Decrypt reverses Encrypt only when given the same password.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class CryptographyService : ICryptographyService
    {
        // The salt bytes must be at least 8 bytes.
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER_VALUE");

        /// <summary>
        /// One hash instance per algorithm is created here and reused by every call.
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
            // The digest becomes uppercase hex without dashes, so its 16 bytes give a 32-character
            // string.
            return BitConverter.ToString(ComputeMd5(bytes)).Replace("-", string.Empty);
        }

        public byte[] ComputeMd5(byte[] input) => _md5HashAlgorithm.ComputeHash(input);

        public byte[] ComputeSha1(byte[] input) => _sha1HashAlgorithm.ComputeHash(input);

        public byte[] Encrypt(byte[] dataToEncrypt, string encryptionPassword)
        {
            var rijn = GetAlgorithm(encryptionPassword);

            // Null data yields an empty array, but only after the algorithm has been built from
            // the password.
            if (dataToEncrypt == null) return new byte[0];
            using (var encryptor = rijn.CreateEncryptor(rijn.Key, rijn.IV))
                return InMemoryCrypt(dataToEncrypt, encryptor);
        }

        public byte[] Decrypt(byte[] encryptedData, string encryptionPassword)
        {
            var rijn = GetAlgorithm(encryptionPassword);

            if (encryptedData == null) return new byte[0];
            using (var encryptor = rijn.CreateDecryptor(rijn.Key, rijn.IV))
                return InMemoryCrypt(encryptedData, encryptor);
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            var ms = new MemoryStream();
            // Disposing the CryptoStream flushes the final padded block into the memory stream, so
            // ToArray must come after the using block.
            using (Stream stream = new CryptoStream(ms, transform, CryptoStreamMode.Write))
            {
                stream.Write(data, 0, data.Length);
            }
            return ms.ToArray();
        }

        // Generate a key from a password.
        private static RijndaelManaged GetAlgorithm(string encryptionPassword)
        {
            // Create Rfc2898DeriveBytes and get the key and IV from it.
            var rfc2898 = new Rfc2898DeriveBytes(encryptionPassword, Salt);
            var rijndael = new RijndaelManaged();
            // With the RijndaelManaged defaults of a 256-bit key and a 128-bit block, this asks
            // for 32 key bytes and then 16 IV bytes.
            int bytesForKey = rijndael.KeySize / 8;
            int bytesForIv = rijndael.BlockSize / 8;
            rijndael.Key = rfc2898.GetBytes(bytesForKey);
            // GetBytes continues the derived stream, so the IV is the bytes that follow the key.
            // Swapping these two calls changes both values, and data encrypted before the change
            // would no longer decrypt.
            rijndael.IV = rfc2898.GetBytes(bytesForIv);
            return rijndael;
        }
    }
}
