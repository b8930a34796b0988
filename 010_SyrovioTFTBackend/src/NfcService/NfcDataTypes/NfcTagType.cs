/*
 * NFC1 is 0, so an unset NfcTagType defaults to NFC1, not NONE.
 */
namespace Syrovio.TFTBackend.NfcService.NfcDataTypes
{
    public enum NfcTagType { NFC1, NFC2, NFC3, NONE};
}
