/*
 * Picks a configuration-file icon from the controller type alone: Switch gets the esms icon and
 * every other type gets the esmd icon. Unlike ConfigurationTypeToImageValueConverter, it has no
 * synched variant and ignores the parameter.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class BaseValueConverterToImageSourceValueConverter : BaseValueConverter<ControllerType, string>  
    {
        protected override string Convert(ControllerType type, Type targetType, object parameter, CultureInfo culture)
        {
            switch (type)
            {
                case ControllerType.Switch:
                    return "esmsconfigurationfileicon.png";

                default:
                    return "esmdconfigurationfileicon.png";
            }
        }
    }
}
