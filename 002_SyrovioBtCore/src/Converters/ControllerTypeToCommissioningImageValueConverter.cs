/*
 * Picks the commissioning image for a controller type; only the LuxEye types have synched
 * variants, chosen by a bool converter parameter. This class implements IValueConverter directly
 * with no catch, so a value that is not an enum or a parameter that is not a bool throws into the
 * binding.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class ControllerTypeToCommissioningImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                parameter = false;
            }
            switch ((ControllerTypes)value)
            {
                case ControllerTypes.LuxEyeDali:
                    if ((bool)parameter)
                        return "luxeyedali_commissioningsynched.png";
                    return "luxeyedali_commissioning.png";
                case ControllerTypes.LuxEyeSwitch:
                    if ((bool)parameter)
                        return "luxeyeswitch_commissioningsynched.png";
                    return "luxeyeswitch_commissioning.png";
                // The Dali types ignore the parameter and always get their plain commissioning
                // image; DaliEcoRtcBt reuses the DaliEco image.
                case ControllerTypes.DaliEcoBt:
                    return "dalieco_commissioning.png";
                case ControllerTypes.DaliAcuBt:
                    return "dalicon_commissioning.png";
                case ControllerTypes.DaliEcoRtcBt:
                    return "dalieco_commissioning.png";
                // Unlisted types fall back to the plain LuxEyeDali commissioning image.
                default:
                    return "luxeyedali_commissioning.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
