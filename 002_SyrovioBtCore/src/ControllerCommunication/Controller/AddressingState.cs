namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public enum AddressingState
    {
        //DALI Addressing is not running
        NotRunning = 0,

        //DALI Addressing is running
        Running
    }
}
