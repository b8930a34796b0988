/*
 * Maps a network sync state to an image file name for a Xamarin.Forms binding, one way only, with
 * an optional "button" variant chosen by the binding parameter.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class NetworkStateImageConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SynchType networkState)
            {
                string buttonString = "";
                // Only the exact parameter text "DeviceButtonState" adds the prefix; for example,
                // FullySynched then becomes "buttonfullsync.png".
                if (parameter != null && parameter.ToString() == "DeviceButtonState")
                    buttonString = "button";

                switch (networkState)
                {
                    case SynchType.FullySynched:
                        return buttonString+"fullsync.png";
                    case SynchType.OnlyListen:
                        return buttonString+"listen.png";
                    case SynchType.OnlySend:
                        return buttonString+"share.png";
                    case SynchType.NoSynch:
                        return buttonString+"nosync.png";
                }
            }

            // Values that are not SynchType, and states without a case, fall through to null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
