/*
 * Maps each light regulation state to its own lr-prefixed icon. The states covered are unknown,
 * disabled by user, light on or off while running or suspended, calibration, error and PIR test
 * mode. A failing cast of the bound value gives UnsetValue from the base class.
 */
using System;
using System.Globalization;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;

namespace Syrovio.Xamarin.Core.Converters
{
    public class LightSensorStateToImageConverter : BaseValueConverter<LightRegulationState, string>  
    {
        protected override string Convert(LightRegulationState state, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                parameter = false;
            }

            switch (state)
            {
                case LightRegulationState.UnknownState:
                    return "lrunknownstate.png";

                case LightRegulationState.DisabledByUser:
                    return "lrdisabledbyuser.png";

                case LightRegulationState.LightOnAndRunning:
                    return "lrlightonandrunning.png";

                case LightRegulationState.LightOnAndSuspended:
                    return "lrlightonandsuspended.png";

                case LightRegulationState.LightOffAndRunning:
                    return "lrlightoffandrunning.png";

                case LightRegulationState.LightOffAndSuspended:
                    return "lrlightoffandsuspended.png";

                case LightRegulationState.CalibrationRunning:
                    return "lrcalibrationrunning.png";

                case LightRegulationState.Error:
                    return "lrerror.png";

                case LightRegulationState.PirTestMode:
                    return "lrpirtestmode.png";

                default:
                    // This also covers any integer cast to the enum outside the named members, so
                    // the result is always an icon file name rather than an exception.
                    return "lrunknownstate.png";
            }
        }
    }

    
}
