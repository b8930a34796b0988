/*
 * Supplies one random byte per call through a single method.
 */
namespace Syrovio.TFTBackend.Nfc2.Tag.Services.Contracts
{
    public interface IGetRandomByteService
    {
        byte GetRandomByte();
    }
}
