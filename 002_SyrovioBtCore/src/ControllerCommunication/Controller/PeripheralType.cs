namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Kinds of peripherals attached to the controller
    /// </summary>
    public enum PeripheralType
    {
        Lamp = 0,
        Button = 1,
        PresenceSensor = 2,
        LightSensor = 3,
    }
}
