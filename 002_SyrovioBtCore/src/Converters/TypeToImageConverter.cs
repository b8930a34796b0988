/*
 * Maps a controller type to its image file name, returning an empty string for null or Unknown.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class TypeToImageConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imagePath = string.Empty;
            if (value != null)
            {
                // The unboxing cast requires a boxed ControllerTypes; a value of any other type
                // throws InvalidCastException.
                switch ((ControllerTypes)value)
                {
                    case ControllerTypes.Unknown:
                        imagePath = string.Empty;
                        break;
                    case ControllerTypes.LuxEyeDali:
                        imagePath = "luxeyedali.png";
                        break;
                    case ControllerTypes.LuxEyeSwitch:
                        imagePath = "luxeyeswitch.png";
                        break;
                    case ControllerTypes.DaliEcoBt:
                        imagePath = "daliecobt.png";
                        break;
                    case ControllerTypes.DaliAcuBt:
                        imagePath = "daliconbt.png";
                        break;
                    // Shares its image with DaliEcoBt.
                    case ControllerTypes.DaliEcoRtcBt:
                        imagePath = "daliecobt.png";
                        break;
                    // Values without a case throw ArgumentOutOfRangeException rather than falling
                    // back to an empty path.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return imagePath;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
