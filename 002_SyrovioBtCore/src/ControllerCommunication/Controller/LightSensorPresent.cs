namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public enum LightSensorPresent
    {
        //LS not present
        Not = 1,

        //LS present
        Yes = 0,
    };
}
