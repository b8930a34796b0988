/*
 * Chooses the image file name shown for a controller type, and returns an empty string when the
 * value is null or the type is Unknown.
 */
using System;
using System.Globalization;
using System.Text;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class TypeToImageConverter: IValueConverter
    {
        /// <summary>
        /// Explicit interface implementation, so Convert can only be called through
        /// IValueConverter.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = string.Empty;
            if (value != null)
            {
                // A non-null value must unbox as ControllerType or InvalidCastException is thrown.
                // A value outside the listed members throws ArgumentOutOfRangeException, so each
                // new ControllerType member needs a case here.
                switch ((ControllerType) value)
                {
                    case ControllerType.Unknown:
                        break;
                    case ControllerType.Dali:
                        result = "luxeyedali.png";
                        break;
                    case ControllerType.Switch:
                        result = "luxeyeswitch.png";
                        break;
                    case ControllerType.DaliEcoBt:
                        result = "daliecobt.png";
                        break;
                    case ControllerType.DaliBt:
                        result = "daliconbt.png";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
