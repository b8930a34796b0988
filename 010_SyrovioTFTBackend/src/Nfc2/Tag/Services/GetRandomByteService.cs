/*
 * Gives one random byte, 0 to 255, from the shared, non-cryptographic System.Random instance.
 */
using System;
using Syrovio.TFTBackend.Nfc2.Tag.Services.Contracts;

namespace Syrovio.TFTBackend.Nfc2.Tag.Services
{
    public class GetRandomByteService : IGetRandomByteService
    {
        public byte GetRandomByte() => (byte)Random.Shared.Next(256);
    }
}
