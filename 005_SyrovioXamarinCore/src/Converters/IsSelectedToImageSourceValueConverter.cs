/*
 * Turns a selection flag into the selected or not-selected image file name. A null or non-bool
 * bound value fails the base-class cast and yields UnsetValue, so no image name comes back in that
 * case.
 */
using System;
using System.Globalization;

namespace Syrovio.Xamarin.Core.Converters
{
    public class IsSelectedToImageSourceValueConverter : BaseValueConverter<bool, string>
    {
        #region Private Properties

        #endregion

        #region Constructor
        #endregion

        #region Private Methods

        #endregion

        #region BaseValueConverter Overrides

        protected override string Convert(bool isSelected, Type targetType, object parameter, CultureInfo culture)
        {
           if (!isSelected)
            {
                return "notselected.png";
            }

            return "selected.png";
        }
        #endregion
    }

}
