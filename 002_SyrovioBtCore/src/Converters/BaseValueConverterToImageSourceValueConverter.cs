/*
 * Picks the configuration-file icon for a controller type with no synched variant: LuxEyeSwitch
 * gets the esms icon and every other type gets the esmd icon.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;

namespace Syrovio.Bt.Core.Converters
{
    public class BaseValueConverterToImageSourceValueConverter : BaseValueConverter<ControllerTypes, string>
    {
        protected override string Convert(ControllerTypes type, Type targetType, object parameter, CultureInfo culture)
        {
            switch (type)
            {
                case ControllerTypes.LuxEyeSwitch:
                    return "esmsconfigurationfileicon.png";
                default:
                    return "esmdconfigurationfileicon.png";
            }
        }
    }
}
