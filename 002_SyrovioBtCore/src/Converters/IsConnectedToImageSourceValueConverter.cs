/*
 * Picks the connected or not-connected icon for a bound connection flag; reverse binding yields
 * UnsetValue.
 */
using System;
using System.Globalization;


namespace Syrovio.Bt.Core.Converters
{
    public class IsConnectedToImageSourceValueConverter : BaseValueConverter<bool, string>
    {
        protected override string Convert(bool isConnected, Type targetType, object parameter, CultureInfo culture)
        {
            return isConnected ? "connected.png" : "notconnected.png";
        }
    }
}
