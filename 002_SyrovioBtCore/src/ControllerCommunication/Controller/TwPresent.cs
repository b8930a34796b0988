namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public enum TwPresent
    {
        //TW not present
        Not = 0,

        //TW present
        Yes = 1
    }
}
