/*
 * Names the source of a controller status report with the localised project or controllers text.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels;

namespace Syrovio.Bt.Core.Converters
{
    public class ControllerStatusReportSourceTypeToNameConverter : BaseValueConverter<ControllerStatusReportSourceType, string>
    {
        protected override string Convert(ControllerStatusReportSourceType value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ControllerStatusReportSourceType.FromProject:
                    return AppResources.Project;
                case ControllerStatusReportSourceType.FromControllers:
                    return AppResources.Controllers;
                default:
                    // Other values throw here, and the base class turns that into UnsetValue, so
                    // the label gets no text.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
