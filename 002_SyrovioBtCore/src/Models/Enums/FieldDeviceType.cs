namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Possible field device types
    /// </summary>
    public enum FieldDeviceType
    {
        //Lamp, controller, luminaire
        Actuator = 0,

        //Input device such as push buttons, motion detectors
        InputDevice,

        //Any other type of device
        Unknown
    }
}
