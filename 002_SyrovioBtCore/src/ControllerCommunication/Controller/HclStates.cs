namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public enum HclStates
        {
        //HCL state is unknown
        UnknownState = -1,

        //HCL light service is disabled
        Disabled = 0,

        //HCL light service is enabled but not running
        EnabledAndSuspended = 2,

        //HCL light service is enabled and running
        EnabledAndRunning = 1
    }
}
