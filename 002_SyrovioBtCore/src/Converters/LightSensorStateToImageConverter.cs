/*
 * Picks the icon for a light regulation state, with one lr_ image file for each listed enum
 * member. This switch is the only mapping, so a new state without its own case here shows the
 * unknown-state icon.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Resources;
using System.Globalization;

namespace Syrovio.Bt.Core.Converters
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
                    return "lr_unknownstate.png";
                case LightRegulationState.DisabledByUser:
                    return "lr_disabledbyuser.png";
                case LightRegulationState.LightOnAndRunning:
                    return "lr_lightonandrunning.png";
                case LightRegulationState.LightOnAndSuspended:
                    return "lr_lightonandsuspended.png";
                case LightRegulationState.LightOffAndRunning:
                    return "lr_lightoffandrunning.png";
                case LightRegulationState.LightOffAndSuspended:
                    return "lr_lightoffandsuspended.png";
                // Calibration, error and Pir test mode each have their own icon, so these
                // conditions can be told apart from the normal on and off states.
                case LightRegulationState.CalibrationRunning:
                    return "lr_calibrationrunning.png";
                case LightRegulationState.Error:
                    return "lr_error.png";
                case LightRegulationState.PirTestMode:
                    return "lr_pirtestmode.png";
                default:
                    return "lr_unknownstate.png";
            }
        }
    }
}
