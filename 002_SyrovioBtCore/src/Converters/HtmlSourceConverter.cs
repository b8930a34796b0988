/*
 * Wraps an HTML string in a new HtmlWebViewSource for a WebView; a null string leaves Html unset,
 * so a source with no Html is returned rather than UnsetValue.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class HtmlSourceConverter : BaseValueConverter<string, HtmlWebViewSource>
    {
        protected override HtmlWebViewSource Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            HtmlWebViewSource ret = new HtmlWebViewSource();
            if (value != null)
            {
                ret.Html = value;
            }
            return ret;
        }
    }
}
