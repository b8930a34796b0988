/*
 * Picks the device-list image for a controller type, choosing a synched variant when the converter
 * parameter is true. It implements IValueConverter directly and has its own catch. Every failure,
 * such as a value that is not a ControllerTypes or a parameter that is not a bool, is written to
 * the console and falls back to the plain LuxEyeDali image rather than UnsetValue.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class ControllerTypeToImageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var controllerTypeValue = (ControllerTypes)value;

                // Without a parameter the plain, unsynched image is chosen.
                if (parameter == null)
                {
                    parameter = false;
                }


                switch (controllerTypeValue)
                {
                    case ControllerTypes.LuxEyeDali:
                        if ((bool)parameter)
                            return "luxeyedalisynched.png";
                        else
                            return "luxeyedali.png";
                    case ControllerTypes.LuxEyeSwitch:
                        if ((bool)parameter)
                            return "luxeyeswitchsynched.png";
                        else
                            return "luxeyeswitch.png";
                    case ControllerTypes.DaliEcoBt:
                        if ((bool)parameter)
                            return "daliecosynched.png";
                        else
                            return "dalieco.png";
                    case ControllerTypes.DaliAcuBt:
                        if ((bool)parameter)
                            return "daliconsynched.png";
                        else
                            return "dalicon.png";
                    // DaliEcoRtcBt shares the DaliEco images, so the two types look alike in the
                    // list.
                    case ControllerTypes.DaliEcoRtcBt:
                        if ((bool)parameter)
                            return "daliecosynched.png";
                        else
                            return "dalieco.png";
                    // Unlisted types show the plain LuxEyeDali image, the same image the catch
                    // returns.
                    default:
                        return "luxeyedali.png";
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return "luxeyedali.png";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
