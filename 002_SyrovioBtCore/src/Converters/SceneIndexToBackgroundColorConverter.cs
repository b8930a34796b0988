/*
 * Colors scene entries by index: indices 0 to 3 get the scene item background, and 4 and above get
 * the disabled text color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Converters
{
    public class SceneIndexToBackgroundColorConverter : BaseValueConverter<byte, Color>
    {
        protected override Color Convert(byte value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value >= 4)
                return Styles.DisabledDarkTextColor;

            return Styles.SceneItemBackgroundColor;
        }
    }
}
