/*
 * Names the source a commissioning report was built from, using the localised project, controllers
 * or commissionings text.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Converters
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
                    // Any other enum value throws here; the base class catches it, so the binding
                    // receives UnsetValue rather than text.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
