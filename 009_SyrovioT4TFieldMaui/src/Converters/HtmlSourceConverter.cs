using System.Globalization;

namespace Syrovio.T4TField.Maui.Converters
{
    /// <summary>
    /// Turns an HTML text into the source of a WebView.
    /// </summary>
    public class HtmlSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new HtmlWebViewSource { Html = value as string ?? string.Empty };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as HtmlWebViewSource)?.Html;
        }
    }
}
