/*
 * Chooses the icon file for a notification type, splitting types into error-like ones and
 * informational ones.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Converters
{
    public class NotificationTypeToImageConverter : BaseValueConverter<NotificationType, string>
    {
        protected override string Convert(NotificationType value, Type targetType, object parameter, CultureInfo culture)
        {
            // ControllerError, PirTestMode, NoLightSensorsAvailable and RtcError get
            // deviceerroricon.png. Every other listed type, and any value without a case, falls
            // back to info.png, so a new informational type needs no case of its own.
            switch (value)
            {
                case NotificationType.ControllerError:
                    return "deviceerroricon.png";
                case NotificationType.SoftwareUpdate:
                    return "info.png";
                case NotificationType.FirmwareUpdate:
                    return "info.png";
                case NotificationType.PirTestMode:
                    return "deviceerroricon.png";
                case NotificationType.PresentationMode:
                    return "info.png";
                case NotificationType.NoLightSensorsAvailable:
                    return "deviceerroricon.png";
                case NotificationType.RtcError:
                    return "deviceerroricon.png";
                case NotificationType.RtcUnconfigured:
                    return "info.png";
                case NotificationType.RtcOutOfSync:
                    return "info.png";
                default:
                    return "info.png";
            }
        }
    }
}
