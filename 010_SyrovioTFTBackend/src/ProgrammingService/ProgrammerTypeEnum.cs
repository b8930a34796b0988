/*
 * Two programmer kinds: NFC with value 0 and BL with value 1.
 */
namespace Syrovio.TFTBackend.ProgrammingService
{
    public enum ProgrammerTypeEnum
    {
        NFC,
        BL
    }
}
