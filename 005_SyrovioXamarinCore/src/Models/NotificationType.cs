/*
 * Six notification kinds, from controller errors to missing light sensors, numbered in declaration
 * order.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum NotificationType
    {
        ControllerError,
        PirTestMode,
        SoftwareUpdate,
        FirmwareUpdate,
        PresentationMode,
        NoLightSensorsAvailable
    }
}
