/*
 * Reads and writes tag memory by start address. It gives the tag serial both as a string and as a
 * ByteArray, plus the tag type.
 */
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.NfcService.Contracts
{
    public interface INfcReader
    {
        ByteArray Read(int startAddress, int len);

        void Write(int startAddress, ByteArray data);

        string NfcTagSerial { get; }

        ByteArray GetSerialNumber();

        NfcTagType NfcTagType { get; }
    }
}
