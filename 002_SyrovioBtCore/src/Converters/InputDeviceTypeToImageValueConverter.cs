/*
 * Picks the icon for an input channel type: ButtonSwitchInput, MotionDetector and LightSensor each
 * have their own image, and every other type, Unknown included, shares the undefined light state
 * image.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Converters
{
    public class InputDeviceTypeToImageValueConverter : BaseValueConverter<InputChannelType, string>
    {
        protected override string Convert(InputChannelType type, Type targetType, object parameter, CultureInfo culture)
        {
            switch (type)
            {
                case InputChannelType.ButtonSwitchInput:
                    return "inpdev_pb.png";
                case InputChannelType.MotionDetector:
                    return "inpdev_pd.png";
                case InputChannelType.LightSensor:
                    return "inpdev_ls.png";
                // Analog input, encoder and buzzer reuse the undefined image, so in the list they
                // look the same as an unknown channel.
                case InputChannelType.ManualAnalogInput:
                    return "lightstateundefined.png";
                case InputChannelType.Encoder:
                    return "lightstateundefined.png";
                case InputChannelType.Buzzer:
                    return "lightstateundefined.png";
                case InputChannelType.Unknown:
                default:
                    return "lightstateundefined.png";
            }
        }
    }
}
