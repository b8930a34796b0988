/*
 * Identify targets; values 0 to 3 mirror IdentifyParameters, with InputDevice added as 4.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum IdentifyFields
    {
        None=0,
        ControllerLedAndLuminaire=1,
        ControllerLed=2,
        Luminaire=3,
        InputDevice=4
    }
}
