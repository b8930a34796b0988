/*
 * Picks the Hcl status icon for the bound state. Disabled and EnabledAndRunning have their own
 * images, while UnknownState and any value not listed give an empty file name. The parameter is
 * defaulted to false when it is null.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.ControllerCommunication.Controller;


namespace Syrovio.Bt.Core.Converters
{
    public class HclStateToImageConverter : BaseValueConverter<HclStates, string>
    {
        protected override string Convert(HclStates state, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                parameter = false;
            }

            switch (state)
            {
                case HclStates.UnknownState:
                    return "";
                case HclStates.Disabled:
                    return "hcl_stopped.png";
                case HclStates.EnabledAndRunning:
                    return "hcl_running.png";
                default:
                    return "";
            }
        }
    }
}
