/*
 * Turns a commissioning report source into its localized label, mapping project, controllers and
 * commissionings each to their own resource string.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Converters
{
    public class CommissioningReportSourceTypeToNameConverter : BaseValueConverter<CommissioningsReportSourceType, string>  
    {
        protected override string Convert(CommissioningsReportSourceType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case CommissioningsReportSourceType.FromProject:
                    return AppResources.Project;

                case CommissioningsReportSourceType.FromControllers:
                    return AppResources.Controllers;

                case CommissioningsReportSourceType.FromCommissionings:
                    return AppResources.Commissionings;

                default:
                    // Any other value, such as an integer cast to the enum, throws here, and the
                    // base class turns that into UnsetValue rather than a label.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    
}
