/*
 * Long-press subset of PbCommands keeping identical codes, mostly dimming and colour temperature
 * steps.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum PbCommandsLp
    {
        Disabled = 0x00,
        DimUp = 0x04,
        DimDown = 0x05,
        Dim = 0x06,
        CtUp = 0x07,
        CtDown = 0x08,
        CT = 0x09,
        DimLrGroup = 0x0C,
    }
}
