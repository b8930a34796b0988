/*
 * Labels a controller status report source with the localized project or controllers resource
 * text.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels;

namespace Syrovio.Xamarin.Core.Converters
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
                    // Values other than the two handled members throw here, and the base class
                    // catches that and returns UnsetValue, so the bound label gets no string.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    
}
