namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// Types of supported notifications
    /// </summary>
    public enum NotificationType
    {
        //Controller error occured 
        ControllerError = 0,

        //PIR is in test mode
        PirTestMode = 1,

        //Software update of App available
        SoftwareUpdate = 2,

        //Firmware update of controller available
        FirmwareUpdate = 3,

        //Controller is in presentation mode
        PresentationMode = 4,

        //Lightsensor does not exist
        NoLightSensorsAvailable = 5,

        //RTC Error happened
        RtcError = 6,

        //RTC is Unconfigured - not set
        RtcUnconfigured = 7,

        //RTC is out of synchronization
        RtcOutOfSync = 8,
    }
}
