/*
 * Gives a device list cell the identify background colour while identification is active and the
 * normal cell colour otherwise. The Android and other-platform branches are worked out separately
 * but pick the same colours.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class IsIdentifycationActiveToBackgroundColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool isActivated, Type targetType, object parameter, CultureInfo culture)
        {
            var colAndroid = isActivated ? Styles.DeviceListIdentifyCellBackgroundColor : Styles.DeviceListCellBackgroundColor;
            var colIOS = isActivated ? Styles.DeviceListIdentifyCellBackgroundColor : Styles.DeviceListCellBackgroundColor;
            
            return Device.RuntimePlatform == Device.Android ? colAndroid : colIOS;
        }
    }
}
