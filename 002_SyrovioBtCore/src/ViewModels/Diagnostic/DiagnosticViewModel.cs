/*
 * Turns the active controller's light-regulation state, HCL state and light-sensor readings into
 * display strings and icon names for a diagnostic screen. The refresh command re-reads three
 * sensor parameters and the HCL state from the controller, each with `GetAsync(true)`, and then
 * raises change notifications for every derived property so the bound view reads them again. When
 * no controller is active, the state properties cast -1 into their enum types.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using static Syrovio.Bt.Core.ControllerCommunication.Controller.LightRegulationState;
using static Syrovio.Bt.Core.ControllerCommunication.Controller.HclStates;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Xamarin.Forms;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.ViewModels.Diagnostic
{
    public class DiagnosticViewModel : ConnectionBaseViewModel
    {
        public bool IsSectionStateVisible => true;
        public bool IsSectionStateEnabled => true;
        public string StateHasLightSensor => HasLightSensor ? "Yes" : "No";

        /// <summary>
        /// With no active controller the null-coalescing gives -1, and ToString on an enum value
        /// with no name returns the number, so the view shows "-1".
        /// </summary>
        public string StateLr => ((LightRegulationState)((int?)ActiveController?.LiveData.LightRegulationStatus ?? -1)).ToString();

        public string StateHcl => $"{((HclStates)((int?)ActiveController?.HclState ?? -1))}:\n" 
            + $"{ActiveController?.LiveData.ControllerHclState.GetHclForegroundStates()}";       

        public string StateHclAndLrIcon => Utils.Utils.ConvertHclAndLightRegulationStateToIconName(
            (HclStates)((int?)ActiveController?.HclState ?? -1),
            (LightRegulationState)((int?)ActiveController?.LiveData.LightRegulationStatus ?? -1),
            HasLightSensor);

        /// <summary>
        /// Yields an empty icon name unless an HCL manager exists and reports HCL enabled; the `==
        /// true` also treats a null manager as disabled.
        /// </summary>
        public string HclDiagnosticStateIcon =>  ActiveController?.HclManager?.IsHclEnabled == true
                ? Utils.Utils.ConvertHclDiagnosticStatusToIconName(ActiveController.LiveData.ControllerHclState.GetHclForegroundStates())
                : "";

        public string LightSensorActualValue => this.LsActualLevel.ToString("#,##0") ?? "";
        /// <summary>
        /// "#,##0" adds group separators and drops decimals, so 12345 shows as "12,345" in an
        /// English culture; a negative minimum such as -2 shows as "-2 error".
        /// </summary>
        public string LightSensorMinValue => LsMinValue >= 0 ? this.LsMinValue.ToString("#,##0"): $"{this.LsMinValue} error";
        /// <summary>
        /// Only -1 is labelled as an error; any other negative delta, such as -3, shows as an empty
        /// string.
        /// </summary>
        public string LightSensorDeltaValue => LsDeltaValue >= 0 ? this.LsDeltaValue.ToString("#,##0") : (LsDeltaValue == -1 ? "-1 error" : "");
        /// <summary>
        /// A maximum of zero shows as blank instead of "0".
        /// </summary>
        public string LightSensorMaxValue => this.LsMaxValue == 0 ? "" : this.LsMaxValue.ToString("#,##0");

        public DiagnosticViewModel()
        {
            Title = "Diagnostic";
        }

        /// <summary>
        /// Every read of this property builds a new Command; the handler does nothing when no
        /// controller is active.
        /// </summary>
        public ICommand StateRefreshCommand => new Command(async () =>
        {
            if (ActiveController == null)
            {
                return;
            }

            // The four reads are awaited one after another, so the notifications below fire only
            // after every value has been fetched.
            await ActiveController.LiveData.GetParameter(x => x.ActualLightSensorValue).GetAsync(true);
            await ActiveController.LiveData.GetParameter(x => x.SensorBackgroundLight).GetAsync(true);
            await ActiveController.LiveData.GetParameter(x => x.SensorReferenceValue).GetAsync(true);
            await ActiveController.LiveData.ControllerHclState.GetAsync(true);

            // The properties are computed on read, so these notifications are what make the view
            // pick up the values just loaded.
            await RaisePropertyChanged(nameof(StateHcl));
            await RaisePropertyChanged(nameof(StateLr));
            await RaisePropertyChanged(nameof(StateHasLightSensor));
            await RaisePropertyChanged(nameof(StateHclAndLrIcon));
            await RaisePropertyChanged(nameof(HclDiagnosticStateIcon));
            await RaisePropertyChanged(nameof(LightSensorActualValue));
            await RaisePropertyChanged(nameof(LightSensorMinValue));
            await RaisePropertyChanged(nameof(LightSensorDeltaValue));
            await RaisePropertyChanged(nameof(LightSensorMaxValue));
        });
        public ICommand LoadConfigurationParametersCommand { get; set; }

        private void LoadConfigurationParameters()
        {
            ActiveController.LoadConfigurationParametersAtStartUpAsync(true);
        }

        private async void UpdateLiveData(object obj)
        {
            // Reloads live data before raising change notifications for all properties, so
            // bindings read the new values.
            await ActiveController.LoadLiveDataPageFastAsync(true);
            await RaiseAllPropertiesChanged();
        }
    }
}
