namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public enum GroupingState
    {
        //Grouping is disabled
        Disabled = 0,

        //Grouping is enabled
        Enabled
    }
}
