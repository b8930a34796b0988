/*
 * Provides MD5 and SHA-1 hashing, plus password-based symmetric encryption. The encryption uses
 * Rijndael with a key and IV derived by PBKDF2 from the password and a fixed salt. Because the
 * derivation is deterministic, Encrypt and Decrypt called with the same password produce the same
 * key and IV, so Decrypt reverses Encrypt.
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
        private readonly HashAlgorithm _md5HashAlgorithm;
        private readonly HashAlgorithm _sha1HashAlgorithm;
        /// <summary>
        /// The salt is static and fixed, so a given password always yields the same key and IV.
        /// </summary>
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        public CryptographyService()
        {
            _md5HashAlgorithm = MD5.Create();
            _sha1HashAlgorithm = SHA1.Create();
        }

        public string ComputeMd5(string input)
        {
            var byteInput = Encoding.Default.GetBytes(input);
            // BitConverter gives upper-case hex pairs joined by dashes. Removing the dashes leaves
            // a 32-character string for the 16-byte digest.
            return BitConverter.ToString(ComputeMd5(byteInput)).Replace("-", string.Empty);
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
            var rijndael = GetAlgorithm(encryptionPassword);
            // Key derivation runs before this null check, so it happens even when null data
            // produces an empty result.
            if (dataToEncrypt == null)
            {
                return new byte[0];
            }

            using (var transform = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV))
            {
                return InMemoryCrypt(dataToEncrypt, transform);
            }
        }

        public byte[] Decrypt(byte[] encryptedData, string encryptionPassword)
        {
            var rijndael = GetAlgorithm(encryptionPassword);
            if (encryptedData == null)
            {
                return new byte[0];
            }

            using (var transform = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV))
            {
                return InMemoryCrypt(encryptedData, transform);
            }
        }

        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            var memory = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block. This is why ToArray is
            // called only after the using block. With the default padding, 20 input bytes encrypt
            // to 32 output bytes.
            using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
            {
                stream.Write(data, 0, data.Length);
            }

            return memory.ToArray();
        }

        private static RijndaelManaged GetAlgorithm(string encryptionPassword)
        {
            var key = new Rfc2898DeriveBytes(encryptionPassword, Salt);

            var algorithm = new RijndaelManaged();
            // With RijndaelManaged defaults of 256-bit keys and 128-bit blocks, this takes 32 key
            // bytes and then the next 16 bytes for the IV, continuing the same derived byte
            // stream.
            int bytesForKey = algorithm.KeySize / 8;
            int bytesForIv = algorithm.BlockSize / 8;
            algorithm.Key = key.GetBytes(bytesForKey);
            algorithm.IV = key.GetBytes(bytesForIv);

            return algorithm;
        }
    }
}
