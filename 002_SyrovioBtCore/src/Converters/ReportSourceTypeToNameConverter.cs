/*
 * Gives the localized display name of a report source, taken from AppResources.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
{
    public class ReportSourceTypeToNameConverter : BaseValueConverter<ReportSourceType, string>
    {
        protected override string Convert(ReportSourceType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ReportSourceType.FromProject:
                    return AppResources.Project;
                case ReportSourceType.FromControllers:
                    return AppResources.Controllers;
                // Any value other than the two known sources throws ArgumentOutOfRangeException
                // instead of returning a blank name.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
