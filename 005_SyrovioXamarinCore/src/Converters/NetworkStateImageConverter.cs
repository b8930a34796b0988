/*
 * Picks a sync-state icon for a network SynchType, using the button variant when the converter
 * parameter reads DeviceButtonState. Anything that is not a SynchType, including null, returns
 * null instead of throwing.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class NetworkStateImageConverter : IValueConverter
    {
         object IValueConverter.Convert(object value,
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            if (value is SynchType)
            {
                var type = (SynchType)value;
                var preFix = "";
                // The parameter is compared through ToString, so a string or any object whose text
                // is DeviceButtonState adds the prefix; FullySynched then gives
                // buttonfullsync.png.
                if (parameter != null && parameter.ToString() == "DeviceButtonState")
                {
                    preFix = "button";
                }

                switch (type)
                {
                    case SynchType.FullySynched:
                        return preFix + "fullsync.png";
                    case SynchType.OnlyListen:
                        return preFix + "listen.png";
                    case SynchType.OnlySend:
                        return preFix + "share.png";
                    case SynchType.NoSynch:
                        return preFix + "nosync.png";
                }
            }

            // A SynchType outside the four handled members also ends up here and returns null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
