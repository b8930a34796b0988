/*
 * Picks the commissioning image for a controller type. Dali and Switch controllers honour a bool
 * converter parameter that swaps in a synched image. DaliBt and DaliEcoBt always get their single
 * plain image, whatever the parameter says. Any other type drops out of the switch to the Dali
 * commissioning image.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class ControllerTypeToCommissioningImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = (ControllerType)value;

            if (parameter == null)
            {
                // A null parameter means not synched. Because the class has no catch, a null
                // value, or a non-bool parameter that reaches a cast, throws to the caller.
                parameter = false;
            }

            switch (type)
            {
                case ControllerType.Dali:
                    if (!(bool)parameter)
                    {
                        return "luxeyedali_commissioning.png";
                    }
                    return "luxeyedali_commissioningsynched.png";
                case ControllerType.Switch:
                    if (!(bool)parameter)
                    {
                        return "luxeyeswitch_commissioning.png";
                    }
                    return "luxeyeswitch_commissioningsynched.png";
                case ControllerType.DaliBt:
                    return "dalicon_commissioning.png";
                case ControllerType.DaliEcoBt:
                    return "dalieco_commissioning.png";
            }
            return "luxeyedali_commissioning.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
