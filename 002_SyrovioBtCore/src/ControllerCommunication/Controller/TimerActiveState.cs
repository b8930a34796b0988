namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public enum TimerActiveState
    {
        //Timer not active
        NotActive = 0,

        //Timer active
        Active = 1
    }
}
