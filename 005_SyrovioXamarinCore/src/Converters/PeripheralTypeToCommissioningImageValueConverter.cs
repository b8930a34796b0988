/*
 * Chooses a commissioning image for a peripheral type, with a bool converter parameter selecting
 * the synched file. Lamps use the Dali commissioning images, while buttons, presence sensors and
 * light sensors all share the switch commissioning images. Any other type drops out of the switch
 * to the plain Dali image, whatever the parameter says.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class PeripheralTypeToCommissioningImageValueConverter : BaseValueConverter<PeripheralType, string>
    {
        protected override string Convert(PeripheralType type, Type targetType, object parameter, CultureInfo culture)
        {
            if(parameter == null)
            {
                // A missing parameter means not synched. For example, Button gives
                // luxeyeswitch_commissioning.png with null and the synched file with true. A
                // non-bool parameter fails the cast and gives UnsetValue.
                parameter = false;
            }

            switch(type)
            {
                case PeripheralType.Lamp:
                    if(!(bool)parameter)
                    {
                        return "luxeyedali_commissioning.png";
                    }
                    return "luxeyedali_commissioningsynched.png";
                case PeripheralType.Button:
                    if(!(bool)parameter)
                    {
                        return "luxeyeswitch_commissioning.png";
                    }
                    return "luxeyeswitch_commissioningsynched.png";

                case PeripheralType.PresenceSensor:
                    if(!(bool)parameter)
                    {
                        return "luxeyeswitch_commissioning.png";
                    }
                    return "luxeyeswitch_commissioningsynched.png";
                case PeripheralType.LightSensor:
                    if(!(bool)parameter)
                    {
                        return "luxeyeswitch_commissioning.png";
                    }
                    return "luxeyeswitch_commissioningsynched.png";
            }

            return "luxeyedali_commissioning.png";
        }
    }
}
