/*
 * Labels a report source with the localized project or controllers resource text.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Converters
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

                default:
                    // Other values throw ArgumentOutOfRangeException, which the base class catches
                    // and turns into UnsetValue, so the label receives no string.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    
}
