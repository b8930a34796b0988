/*
 * Reports whether it was modified and returns its memory area as a ByteArray.
 */
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Nfc2.Contracts
{
    public interface IWritable
    {
        bool IsModified { get; }

        ByteArray GetMemoryArea();
    }
}
