/*
 * Derives a tag password from input bytes. The 8-byte Version array is appended to the bytes, and
 * the result is hashed through the injected service's ComputeMD5Hash. The first 4 hash bytes
 * become the password text.
 */
using System;
using Syrovio.TFTBackend.CryptographyService.Contracts;
using Syrovio.TFTBackend.Nfc3.Tag.Services.Contracts;

namespace Syrovio.TFTBackend.Nfc3.Tag.Services
{
    public class PasswordGeneratingServiceNfc3: IPasswordGeneratingServiceNfc3
    {
        private readonly ICryptographyService _cryptographyService;
        private byte[] Version = new byte[8];

        public PasswordGeneratingServiceNfc3(ICryptographyService cryptographyService)
        {
            _cryptographyService = cryptographyService;
            Version[0] = 0x00;
            Version[1] = 0x00;
            Version[2] = 0x00;
            Version[3] = 0x00;
            Version[4] = 0x00;
            Version[5] = 0x00;
            Version[6] = 0x00;
            Version[7] = 0x00;
        }


        /// <summary>
        /// BitConverter gives uppercase hex pairs joined by dashes, and removing the dashes leaves
        /// 8 hex characters; for example, bytes 0x1A 0x2B 0x3C 0x4D give 1A2B3C4D.
        /// </summary>
        public string GeneratePassword(byte[] data)
        {
            byte[] pwFull = _cryptographyService.ComputeMD5Hash(PrepareData(data));
            return BitConverter.ToString(pwFull, 0, 4).Replace("-", String.Empty); ;
        }


        /// <summary>
        /// Returns a new array and leaves data unchanged; a null data throws when data.Length is
        /// read.
        /// </summary>
        private byte[] PrepareData(byte[] data)
        {
            byte[] dataForPw = new byte[data.Length + Version.Length];
            Buffer.BlockCopy(data, 0, dataForPw, 0, data.Length);
            Buffer.BlockCopy(Version, 0, dataForPw, data.Length, Version.Length);

            return dataForPw;
        }

        public byte[] TestOnlyComputeMD5Hash(byte[] data)
        {
            return _cryptographyService.ComputeMD5Hash(data);
        }

    }
}
