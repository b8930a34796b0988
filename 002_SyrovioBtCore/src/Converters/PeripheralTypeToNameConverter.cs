/*
 * Turns a peripheral type into its display name, leaving the mapping to
 * Utils.Utils.ConvertPeripheralTypeToName.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
{
    public class PeripheralTypeToNameConverter : BaseValueConverter<PeripheralType, string>
    {
        protected override string Convert(PeripheralType value, Type targetType, object parameter, CultureInfo culture) => Utils.Utils.ConvertPeripheralTypeToName(value);
    }
}
