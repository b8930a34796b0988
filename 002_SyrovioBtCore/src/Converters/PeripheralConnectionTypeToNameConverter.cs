/*
 * Turns a peripheral connection type into its display name, leaving the whole mapping to
 * Utils.Utils.ConvertPeripheralConnectionTypeToName.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Converters
{
    public class PeripheralConnectionTypeToNameConverter : BaseValueConverter<PeripheralConnectionType, string>
    {
        protected override string Convert(PeripheralConnectionType value, Type targetType, object parameter, CultureInfo culture) => Utils.Utils.ConvertPeripheralConnectionTypeToName(value);
    }
}
