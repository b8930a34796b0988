/*
 * Formats a PushButtonBehaviours value as text through Utils.ConvertPushButtonBehaviourToString.
 * Because it implements IValueConverter directly, a null or other-typed value throws from the cast
 * to the binding, and converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class PushbuttonBehaviourToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pushbuttonBehaviour = (PushButtonBehaviours)value;
            return Utils.Utils.ConvertPushButtonBehaviourToString(pushbuttonBehaviour);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
