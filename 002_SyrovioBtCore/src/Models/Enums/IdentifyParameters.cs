/*
 * Identify modes; Off is 0, where IdentifyFields names that same value None.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum IdentifyParameters
    {
        Off=0,
        ControllerLedAndLuminaire = 1,
        ControllerLed=2,
        Luminaire=3
    }
}
