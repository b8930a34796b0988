/*
 * Picks the configuration-file icon for a controller type, with a synched variant chosen by a bool
 * converter parameter.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class ConfigurationTypeToImageValueConverter : BaseValueConverter<ControllerTypes, string>
    {
        protected override string Convert(ControllerTypes type, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing parameter counts as false and gives the plain icon. A parameter that is
            // not a bool makes the cast below throw, which the base turns into UnsetValue.
            if (parameter == null)
            {
                parameter = false;
            }

            switch (type)
            {
                case ControllerTypes.LuxEyeSwitch:
                    return (bool)parameter ? "esmsconfigurationfileiconsynch.png" : "esmsconfigurationfileicon.png";
                case ControllerTypes.LuxEyeDali:
                case ControllerTypes.DaliAcuBt:
                case ControllerTypes.DaliEcoBt:
                case ControllerTypes.DaliEcoRtcBt:
                    return (bool)parameter ? "esmdconfigurationfileiconsynch.png" : "esmdconfigurationfileicon.png";
                // Types not listed fall back to the plain esmd icon, whatever the parameter says.
                default:
                    return "esmdconfigurationfileicon.png";
            }
        }
    }
}
