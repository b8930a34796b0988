/*
 * Two kinds, EcgNotFound with value 0 and DeviceNotFound with value 1.
 */
namespace Syrovio.TFTBackend.NfcService.NfcDataTypes
{
    public enum NfcEventType
    {
        EcgNotFound,
        DeviceNotFound
    }
}
