/*
 * Picks the device image for a controller type, using the synched variant when the converter
 * parameter is true. It gives the same images as ControllerTypeToImageValueConverter, but errors
 * go through the base class, so a parameter that is not a bool yields UnsetValue rather than a
 * fallback image.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;

namespace Syrovio.Bt.Core.Converters
{
    public class BaseValueConverterToImageValueConverter : BaseValueConverter<ControllerTypes, string>
    {
        protected override string Convert(ControllerTypes type, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                parameter = false;
            }

            switch (type)
            {
                case ControllerTypes.LuxEyeDali:
                    return (bool)parameter ? "luxeyedalisynched.png" : "luxeyedali.png";
                case ControllerTypes.DaliEcoBt:
                    return (bool)parameter ? "daliecosynched.png" : "dalieco.png";
                case ControllerTypes.DaliAcuBt:
                    return (bool)parameter ? "daliconsynched.png" : "dalicon.png";
                case ControllerTypes.LuxEyeSwitch:
                    return (bool)parameter ? "luxeyeswitchsynched.png" : "luxeyeswitch.png";
                // DaliEcoRtcBt reuses the DaliEco images.
                case ControllerTypes.DaliEcoRtcBt:
                    return (bool)parameter ? "daliecosynched.png" : "dalieco.png";
                // Unlisted types get the plain LuxEyeDali image whatever the parameter says.
                default:
                    return "luxeyedali.png";
            }
        }
    }
}
