using System.Globalization;

namespace Syrovio.T4TField.Maui.Converters
{
    /// <summary>
    /// Gives the background colour of a button: the app's colour when enabled, grey when not.
    /// </summary>
    public class ButtonColorEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool enabled && enabled ? Styles.SyrovioColor : Styles.DarkGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
