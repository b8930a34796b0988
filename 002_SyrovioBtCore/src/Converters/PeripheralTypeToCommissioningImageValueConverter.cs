/*
 * Picks the commissioning image for a peripheral type, with the binding parameter choosing between
 * the plain and the synched variant. Lamps use the DALI images, while buttons, presence sensors
 * and light sensors share the switch images.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.Converters
{
    public class PeripheralTypeToCommissioningImageValueConverter : BaseValueConverter<PeripheralType, string>
    {
        protected override string Convert(PeripheralType type, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing parameter means not synched; any non-null parameter must be a boxed bool,
            // or the casts below throw InvalidCastException.
            if (parameter == null)
                parameter = false;

            switch (type)
            {
                case PeripheralType.Lamp:
                    return (bool)parameter == false ? "luxeyedali_commissioning.png" : "luxeyedali_commissioningsynched.png";
                case PeripheralType.Button:
                    return (bool)parameter == false ? "luxeyeswitch_commissioning.png" : "luxeyeswitch_commissioningsynched.png";
                case PeripheralType.PresenceSensor:
                    return (bool)parameter == false ? "luxeyeswitch_commissioning.png" : "luxeyeswitch_commissioningsynched.png";
                case PeripheralType.LightSensor:
                    return (bool)parameter == false ? "luxeyeswitch_commissioning.png" : "luxeyeswitch_commissioningsynched.png";
                // Types without a case always get the plain DALI image, whatever the parameter.
                default:
                    return "luxeyedali_commissioning.png";
            }
        }
    }
}
