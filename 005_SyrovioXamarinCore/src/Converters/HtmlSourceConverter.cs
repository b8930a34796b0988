/*
 * Wraps a string in a new HtmlWebViewSource for display. A null string leaves Html unset on the
 * new source instead of assigning null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Converters
{
    public class HtmlSourceConverter : BaseValueConverter<string, HtmlWebViewSource>
    {
        protected override HtmlWebViewSource Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = new HtmlWebViewSource();

            if (value != null)
            {
                source.Html = value;
            }

            return source;
        }
    }
}
