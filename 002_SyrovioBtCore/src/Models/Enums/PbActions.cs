/*
 * Push-button press kinds: short press 0, long press 1, double press 2.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum PbActions
    {
        ShortPress = 0,
        LongPress,
        DoublePress
    }
}
