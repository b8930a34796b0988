namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// State of one single group foreground
    /// </summary>
    public enum HclForegroundState
    {
        Suspended = 0,        
        Run = 1,
    }
}
