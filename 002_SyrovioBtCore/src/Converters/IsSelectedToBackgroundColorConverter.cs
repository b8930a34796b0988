/*
 * Colours a selected device list cell: Android uses the selected cell colour, and every other
 * platform goes transparent; unselected cells use the normal cell colour everywhere.
 */
using System;
using System.Globalization;
using Xamarin.Forms;


namespace Syrovio.Bt.Core.Converters
{
    public class IsSelectedToBackgroundColorConverter : BaseValueConverter<bool, Color>
    {
        protected override Color Convert(bool isSelected, Type targetType, object parameter, CultureInfo culture)
        {
            var colAndroid = isSelected ? Styles.DeviceListSelectedCellBackgroundColor : Styles.DeviceListCellBackgroundColor;
            var colIOS = isSelected ?  Color.Transparent: Styles.DeviceListCellBackgroundColor;
            
            return Device.RuntimePlatform == Device.Android ? colAndroid : colIOS;
        }
    }
}
