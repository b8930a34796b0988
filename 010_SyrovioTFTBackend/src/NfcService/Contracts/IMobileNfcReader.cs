/*
 * Exposes only IsAvailable and, unlike IExtNfcReader, does not extend INfcReader.
 */
namespace Syrovio.TFTBackend.NfcService.Contracts
{
    public interface IMobileNfcReader
    {
        bool IsAvailable { get; }
    }
}
