/*
 * Maps a controller type to its controller image, with a bool converter parameter choosing the
 * synched file. The type-to-file pairs match ControllerTypeToImageValueConverter. This class
 * derives from BaseValueConverter, though, so a null value or a non-bool parameter yields
 * UnsetValue instead of throwing.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class BaseValueConverterToImageValueConverter : BaseValueConverter<ControllerType, string>  
    {
        protected override string Convert(ControllerType type, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                // Without a parameter the plain image is chosen; for example, DaliBt gives
                // dalicon.png with no parameter and daliconsynched.png with true.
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
                    // Types other than the four handled ones get the plain Dali image, even when
                    // the parameter is true.
                    return "luxeyedali.png";
            }
        }
    }
}
