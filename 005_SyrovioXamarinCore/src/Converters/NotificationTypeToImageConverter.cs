/*
 * Assigns an icon to each notification type. Controller errors, PIR test mode and missing light
 * sensors use the device error icon. Software and firmware updates and presentation mode use the
 * info icon.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Models;

namespace Syrovio.Xamarin.Core.Converters
{
    public class NotificationTypeToImageConverter : BaseValueConverter<NotificationType, string>  
    {
        protected override string Convert(NotificationType value, Type targetType, object parameter, CultureInfo culture)
        {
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

                default:
                    // Unlisted members, including integers cast to the enum, also get the info
                    // icon rather than an error.
                    return "info.png";
            }
        }
    }

    
}
