/*
 * Chooses the controller image for a controller type, with a bool converter parameter selecting
 * the synched variant. Each of the four known types has its own plain and synched file, and any
 * other type falls back to the plain luxeyedali image.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class ControllerTypeToImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This class has no catch, unlike the BaseValueConverter subclasses, so a null or
            // non-ControllerType value throws out of Convert to the binding instead of yielding
            // UnsetValue.
            var type = (ControllerType)value;

            if (parameter == null)
            {
                // A null parameter means not synched; a non-bool parameter throws
                // InvalidCastException at whichever case casts it.
                parameter = false;
            }

            switch (type)
            {
                case ControllerType.Dali:
                    if (!(bool)parameter)
                    {
                        return "luxeyedali.png";
                    }
                    return "luxeyedalisynched.png";
                case ControllerType.DaliEcoBt:
                    if (!(bool)parameter)
                    {
                        return "dalieco.png";
                    }
                    return "daliecosynched.png";
                case ControllerType.DaliBt:
                    if (!(bool)parameter)
                    {
                        return "dalicon.png";
                    }
                    return "daliconsynched.png";
                case ControllerType.Switch:
                    if (!(bool)parameter)
                    {
                        return "luxeyeswitch.png";
                    }
                    return "luxeyeswitchsynched.png";
                default:
                    return "luxeyedali.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
