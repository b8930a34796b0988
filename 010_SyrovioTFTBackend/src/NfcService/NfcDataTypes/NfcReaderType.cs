/*
 * Reader kinds Mobile (0) and Bluetooth (1), reported by the ReaderType properties.
 */
namespace Syrovio.TFTBackend.NfcService.NfcDataTypes
{
    public enum NfcReaderType
    {
        Mobile, 
        Bluetooth 
    }
}
