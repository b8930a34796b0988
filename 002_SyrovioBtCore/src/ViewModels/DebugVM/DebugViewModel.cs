/*
 * Backs a debug page where a tester drives the active light controller by hand: HCL curves,
 * timers, curve fast play, device grouping, identification and live data. Each bound command calls
 * one private method. That method forwards to a manager reached through ActiveController
 * (HclManager, TimsManager, EcgDevicesManager, GroupsManager) and returns or ignores its success
 * flag. The set methods build fixed test curves and timers in code, put them into the manager's
 * local list, then ask the manager to send them by id. Read-only properties are computed on every
 * get from the controller, so commands that refresh data raise property-changed notifications
 * afterwards to make bindings read them again.
 */
namespace Syrovio.Bt.Core.ViewModels.DebugVM
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
    using global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
    using global::Syrovio.Bt.Core.ControllerCommunication.Controller;
    using global::Syrovio.Bt.Core.Models;
    using global::Syrovio.Bt.Core.Models.Enums;
    using global::Syrovio.Bt.Core.Models.HCL;
    using global::Syrovio.Bt.Core.ViewModels.Common;
    using global::Syrovio.Bt.Core.ViewModels.Testing;
    using Xamarin.Forms;
    using static global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL.CurveConfigurator;
    using static global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL.TimerConfigurator;

    /// <summary>
    /// ActiveController, HasLightSensor, Title and the Ls* sensor values used below are members of
    /// the base type, not of this class.
    /// </summary>
    public class DebugViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Each of these getters builds a new Command every time it is read; the async lambda
        /// awaits the call and drops its bool result, so success or failure is not shown on the
        /// page.
        /// </summary>
        public ICommand HclGetAllCurvesAndTimersCommand => new Command(async () => await HclGetAllCurvesAndTimers());
        public ICommand HclGetSummaryCommand => new Command(async () => await HclGetSummary());
        public ICommand HclDeleteAllCommand => new Command(async () => await HclDeleteAll());
        public ICommand HclGetCurve0Command => new Command(async () => await HclGetCurve(0));
        public ICommand HclGetCurve1Command => new Command(async () => await HclGetCurve(1));
        public ICommand HclGetCurveAllCommand => new Command(async () => await HclGetCurveAll());
        public ICommand HclSetCurve0Command => new Command(async () => await HclSetCurve(0));
        public ICommand HclSetCurve1Command => new Command(async () => await HclSetCurve(1));
        public ICommand HclGetTimerAllCommand => new Command(async () => await HclGetTimerAll());
        public ICommand HclSetTimer0Command => new Command(async () => await HclSetTimer(0));
        public ICommand HclSetTimer01Command => new Command(async () => await HclSetTimer(1));
        /// <summary>
        /// The F command passes ExecutionSpeeds.None as the speed, M passes Medium and S passes
        /// Slow.
        /// </summary>
        public ICommand HclFastPlayRunFCommand => new Command(async () => await HclFastPlayRun(HclCurveFastPlay.ExecutionSpeeds.None));
        public ICommand HclFastPlayRunMCommand => new Command(async () => await HclFastPlayRun(HclCurveFastPlay.ExecutionSpeeds.Medium));
        public ICommand HclFastPlayRunSCommand => new Command(async () => await HclFastPlayRun(HclCurveFastPlay.ExecutionSpeeds.Slow));
        public ICommand HclFastPlayStopCommand => new Command(async () => await HclFastPlayStop());
        public ICommand HclEnabGroupCommand => new Command(async () => await HclEnabGroup());

        #region HCL debug

        /// <summary>
        /// The true argument goes straight to UpdateStatusAsync; the returned bool is the manager's
        /// own success flag.
        /// </summary>
        private async Task<bool> HclGetSummary()
        {
            return await this.ActiveController.HclManager.UpdateStatusAsync(true);
        }

        private async Task<bool> HclDeleteAll()
        {
            return await this.ActiveController.HclManager.DeleteAllAsync();
        }

        private async Task<bool> HclGetCurve(byte IdCurve)
        {
            return await this.ActiveController.HclManager.LoadCurveFromControllerAsync(IdCurve);
        }

        /// <summary>
        /// Passes false to LoadCurvesFromControllerAsync, whereas HclGetCurve loads a single curve
        /// by its id.
        /// </summary>
        private async Task<bool> HclGetCurveAll()
        {
            return await this.ActiveController.HclManager.LoadCurvesFromControllerAsync(false);
        }

        private async Task<bool> HclGetAllCurvesAndTimers()
        {
            return await this.ActiveController.HclManager.LoadCurvesAndTimerFromControllerAsync();
        }

        /// <summary>
        /// Builds a fixed test curve for id 0 or 1, registers it with HclManager and sends it; any
        /// other id skips both steps and returns false without calling the controller.
        /// </summary>
        private async Task<bool> HclSetCurve(byte IdCurve)
        {
            var response = false;
            if (IdCurve == 0)
            {
                var curve0 = new HclCurve()
                {
                    Id = 0,
                    Enabled = true,
                    CurveType = CurveTypes.LightLevelColorTemperature,
                    SetView = CurvesSetView.Advanced,
                    TargetGroup = 3
                };

                // Eleven points from 480 to 1080 minutes in 60-minute steps (8 h to 18 h). Light
                // level alternates between a falling high series (100, 90, 80…) and a falling low
                // series (50, 40, 30…). Colour temperature climbs from 2700 to 6500 and then drops
                // back to 5500.
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 480, LightLevel = 100, ColorTemperature = 2700 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 540, LightLevel = 50, ColorTemperature = 3000 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 600, LightLevel = 90, ColorTemperature = 3500 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 660, LightLevel = 40, ColorTemperature = 4000 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 720, LightLevel = 80, ColorTemperature = 4500 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 780, LightLevel = 30, ColorTemperature = 5000 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 840, LightLevel = 70, ColorTemperature = 5500 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 900, LightLevel = 20, ColorTemperature = 6000 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 960, LightLevel = 60, ColorTemperature = 6500 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 1020, LightLevel = 10, ColorTemperature = 6000 });
                curve0.AddPoint(new HclPoint() { TimeInMinutes = 1080, LightLevel = 100, ColorTemperature = 5500 });

                // HclCurve_SetAsync receives only the id, so the curve is placed in the manager's
                // list first by the plain, non-awaited HclCurve_Add call.
                this.ActiveController.HclManager.HclCurve_Add(curve0);
                response = await this.ActiveController.HclManager.HclCurve_SetAsync(curve0.Id);
            }
            else if (IdCurve == 1)
            {
                var curve1 = new HclCurve()
                {
                    Id = IdCurve,
                    Enabled = true,
                    CurveType = CurveTypes.LightLevelColorTemperature,
                    SetView = CurvesSetView.Advanced,
                    TargetGroup = 12
                };
                // Same eleven time points as curve 0. Here the light level starts low and
                // alternates in the opposite phase (50, 100, 40, 90…), and the colour temperature
                // jumps between high and low values.
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 480, LightLevel = 50, ColorTemperature = 6500 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 540, LightLevel = 100, ColorTemperature = 3000 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 600, LightLevel = 40, ColorTemperature = 6000 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 660, LightLevel = 90, ColorTemperature = 3500 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 720, LightLevel = 30, ColorTemperature = 5500 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 780, LightLevel = 80, ColorTemperature = 4000 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 840, LightLevel = 20, ColorTemperature = 5000 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 900, LightLevel = 70, ColorTemperature = 2700 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 960, LightLevel = 10, ColorTemperature = 6500 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 1020, LightLevel = 60, ColorTemperature = 3000 });
                curve1.AddPoint(new HclPoint() { TimeInMinutes = 1080, LightLevel = 50, ColorTemperature = 6000 });

                this.ActiveController.HclManager.HclCurve_Add(curve1);
                response = await this.ActiveController.HclManager.HclCurve_SetAsync(IdCurve);
            }
            return response;
        }

        private async Task<bool> HclGetTimerAll()
        {
            return await this.ActiveController.TimsManager.LoadInitTimersFromControllerAsync();
        }

        /// <summary>
        /// Deletes the timer on the controller first and ignores that result. For id 0 or 1 it then
        /// puts a test timer into TimsManager's list, and Timer_SetAsync sends it. For any other id
        /// nothing is added, but the delete and the send still run and the send's result is
        /// returned.
        /// </summary>
        private async Task<bool> HclSetTimer(byte IdTimer)
        {
            // before all delete the timer
            await this.ActiveController.TimsManager.TimerDeleteAsync(IdTimer);

            if (IdTimer == 0)
            {
                // Timer 0 starts at 8 * 60 = 480 and stops at 17 * 60 = 1020 minutes on all days.
                // It uses Switch with value 1 at start and 0 at stop, and lifetime days 30 to 150.
                this.ActiveController.TimsManager.AddReplaceInList(new TimerModel()
                {
                    Id = IdTimer,
                    Enabled = true,

                    TargetBitMask = 15,                     //all groups

                    StartTimeInMinutes = 8 * 60,
                    StopTimeInMinutes = 17 * 60,

                    StartActionType = ActionType.Switch,
                    StartActionValue = 1,
                    StartActionWeekly = WeekDaysFlags.AllDays,

                    StopActionType = ActionType.Switch,
                    StopActionValue = 0,
                    StopActionWeekly = WeekDaysFlags.AllDays,

                    LifetimeStartInDays = 30,
                    LifetimeStopInDays = 150
                });
            }
            else if (IdTimer == 1)
            {
                // Differs from timer 0 in its times, 7 * 60 = 420 to 18 * 60 = 1080, and in its
                // day flags: start on WorkDays, stop on Holydays.
                this.ActiveController.TimsManager.AddReplaceInList(new TimerModel()
                {
                    Id = IdTimer,
                    Enabled = true,
                    TargetBitMask = 15,                     //all groups

                    StartTimeInMinutes = 7 * 60,
                    StopTimeInMinutes = 18 * 60,
                    StartActionType = ActionType.Switch,
                    StartActionValue = 1,
                    StartActionWeekly = WeekDaysFlags.WorkDays,


                    StopActionType = ActionType.Switch,
                    StopActionValue = 0,
                    StopActionWeekly = WeekDaysFlags.Holydays,

                    LifetimeStartInDays = 30,
                    LifetimeStopInDays = 150
                });
            }
            return await this.ActiveController.TimsManager.Timer_SetAsync(IdTimer);
        }

        /// <summary>
        /// Starts fast play with the fixed arguments 0 and 15 and the chosen speed.
        /// </summary>
        private async Task<bool> HclFastPlayRun(HclCurveFastPlay.ExecutionSpeeds speed)
        {
            return await this.ActiveController.HclManager.HclCurveFastPlayCommand(HclCurveFastPlay.Commands.Start, 0, 15, speed);
        }

        private async Task<bool> HclFastPlayStop()
        {
            // Stops fast play with the same 0 and 15 arguments as the start call, and speed None.
            return await this.ActiveController.HclManager.HclCurveFastPlayCommand(HclCurveFastPlay.Commands.Stop, 0, 15, HclCurveFastPlay.ExecutionSpeeds.None);
        }

        /// <summary>
        /// Always works on curve 1. If the manager holds it locally, the curve is disabled and its
        /// TargetGroup is advanced by one. HclCurveEnableGroupSetAsync then sends curve 1 whether
        /// or not it was found.
        /// </summary>
        private async Task<bool> HclEnabGroup()
        {
            byte idCurve = 1;

            var curve = this.ActiveController.HclManager.HclCurves.FirstOrDefault(x => x.Id == idCurve);
            if (curve != null)
            {
                if (idCurve == 0)
                    curve.Enabled = !curve.Enabled;
                else
                    curve.Enabled = false;

                // Example: TargetGroup 12 becomes 13, and 15 becomes 16 and is reset to 0, so
                // repeated taps cycle through 0 to 15.
                curve.TargetGroup++;
                if (curve.TargetGroup > 15)
                    curve.TargetGroup = 0;
            }

            return await this.ActiveController.HclManager.HclCurveEnableGroupSetAsync(idCurve);
        }

        #endregion

        /// <summary>
        /// Wires the grouping, live-data, identify and configuration commands to the methods in the
        /// Functions region. AddDeviceCommand has no setter, so the constructor is the only place
        /// it can be assigned.
        /// </summary>
        public DebugViewModel()
        {
            this.Title = "D e B u G   M e N u '";

            this.AddDeviceCommand = new Command(this.AddController);

            this.EnableGroupingCommand = new Command(this.EnableGrouping);
            this.DisableGroupingCommand = new Command(this.DisableGrouping);

            this.UpdateLiveDataCommand = new Command(this.UpdateLiveData);
            this.GetGroupingStatusCommand = new Command(this.GetGroupingStatus);
            this.SetDeviceGroupCommand = new Command(this.SetDeviceGroup);
            this.IdentifyDeviceCommand = new Command(this.IdentifyDevice);

            this.LoadConfigurationParametersCommand = new Command(this.LoadConfigurationParameters);
        }

        #region Properties
        /// <summary>
        /// DeviceId and GroupId hold raw text from the page and raise no change notification; they
        /// are parsed with int.TryParse only when a command runs.
        /// </summary>
        public string DeviceId { get; set; }

        public string GroupId { get; set; }

        public string BleDeviceCount { get; set; }

        /// <summary>
        /// These read through ActiveController on every get, so the page shows new values only
        /// after a property-changed notification, such as RaiseAllPropertiesChanged in
        /// GetGroupingStatus.
        /// </summary>
        public bool IsGroupingEnabled => this.ActiveController.IsGroupingEnabled;

        public bool IsAddressingRunning => this.ActiveController.IsAddressingRunning;

        public int AddressingProgress => this.ActiveController.EcgDevicesManager.AddressingProgress;

        public int NumberOfAddressedBallasts => this.ActiveController.EcgDevicesManager.AddressedDevicesCounter;

        public ulong AddressBitmask => this.ActiveController.EcgDevicesManager.AddressBitmask;

        /// <summary>
        /// Among the IsSection* flags only the State ones return true; the theme, HCL, timer and
        /// grouping flags below are all constant false.
        /// </summary>
        public bool IsSectionStateVisible => true;

        public bool IsSectionStateEnabled =>    true;

        public string StateHasLightSensor => this.HasLightSensor ? "Yes" : "No";

        /// <summary>
        /// With no active controller the null-coalescing yields -1, which is cast to the enum.
        /// ToString then gives the name of the enum member equal to -1 if one exists, otherwise the
        /// text "-1".
        /// </summary>
        public string StateLr => ((LightRegulationState)((int?)this.ActiveController?.LiveData.LightRegulationStatus ?? -1)).ToString();

        public string StateHcl => ((HclStates)((int?)this.ActiveController?.HclState ?? -1)).ToString();

        /// <summary>
        /// Passes the same HCL and light-regulation values as StateHcl and StateLr, with the same
        /// -1 fallback, plus HasLightSensor, to the shared icon-name helper.
        /// </summary>
        public string StateHclAndLrIcon => Utils.Utils.ConvertHclAndLightRegulationStateToIconName((HclStates)((int?)this.ActiveController?.HclState ?? -1), 
                                                                                              (LightRegulationState)((int?)this.ActiveController?.LiveData.LightRegulationStatus ?? -1),
                                                                                              HasLightSensor);

        /// <summary>
        /// "#,##0" prints a whole number with the current culture's group separators, e.g. 12345
        /// shows as 12,345 under an English culture.
        /// </summary>
        public string LightSensorActualValue => this.LsActualLevel.ToString("#,##0") ?? "";

        /// <summary>
        /// A negative minimum is shown with the word error, e.g. -3 gives "-3 error"; otherwise it
        /// is formatted like the actual value.
        /// </summary>
        public string LightSensorMinValue => (this.LsMinValue < 0 ? $"{this.LsMinValue} error" : this.LsMinValue.ToString("#,##0"));

        /// <summary>
        /// For the delta only -1 is reported as an error; any other negative value shows as an
        /// empty string.
        /// </summary>
        public string LightSensorDeltaValue => (this.LsDeltaValue < 0 ? (this.LsDeltaValue==-1 ? "-1 error" : "") : this.LsDeltaValue.ToString("#,##0"));

        /// <summary>
        /// A maximum of 0 is shown as an empty string rather than as "0".
        /// </summary>
        public string LightSensorMaxValue => (this.LsMaxValue == 0 ? "" : this.LsMaxValue.ToString("#,##0")) ;

        public bool IsSectionThemeVisible => false;

        public bool IsSectionThemeEnabled => false;

        public bool IsSectionHclVisible => false;

        public bool IsSectionHclEnabled => false;

        public bool IsSectionTimerVisible => false;

        public bool IsSectionTimerEnabled => false;

        public bool IsSectionGroupingVisible => false;

        public bool IsSectionGroupingEnabled => false;


        #endregion

        #region Commands

        //refresh the areas
        public ICommand StateRefreshCommand =>
            new Xamarin.Forms.Command(
            async () =>
            {
                // Returns without doing anything when no controller is active.
                if (this.ActiveController == null)
                    return;

                // The three reads each pass true to GetAsync and run one after another, each
                // awaited before the next starts.
                await this.ActiveController.LiveData.GetParameter<int>(x => x.ActualLightSensorValue).GetAsync(true);

                //background light
                await this.ActiveController.LiveData.GetParameter<int>(x => x.SensorBackgroundLight).GetAsync(true);

                //referece value
                await this.ActiveController.LiveData.GetParameter<int>(x => x.SensorReferenceValue).GetAsync(true);


                // Notifications are raised only after all three reads finish, so the computed
                // state and sensor strings are read again with the new values. The names are plain
                // strings, so renaming a property means updating them here too.
                await this.RaisePropertyChanged("StateHcl");
                await this.RaisePropertyChanged("StateLr");
                await this.RaisePropertyChanged("StateHasLightSensor");

                await this.RaisePropertyChanged("StateHclAndLrIcon");
                await this.RaisePropertyChanged("LightSensorActualValue");
                await this.RaisePropertyChanged("LightSensorMinValue");
                await this.RaisePropertyChanged("LightSensorDeltaValue");
                await this.RaisePropertyChanged("LightSensorMaxValue");

            });



        //select ecg devices
        public ICommand GoToControllersListCommand
        {
            get;
        }

        #region Grouping commands
        public ICommand AddDeviceCommand
        {
            get;
        }

        public ICommand EnableGroupingCommand
        {
            get; set;
        }

        public ICommand DisableGroupingCommand
        {
            get; set;
        }

        public ICommand UpdateLiveDataCommand
        {
            get; set;
        }

        public ICommand GetGroupingStatusCommand
        {
            get; set;
        }

        public ICommand SetDeviceGroupCommand
        {
            get; set;
        }

        public ICommand IdentifyDeviceCommand
        {
            get; set;
        }

        public ICommand LoadConfigurationParametersCommand
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// Navigates to MainTestViewModel; like the HCL commands, a new Command is created on each
        /// read.
        /// </summary>
        public ICommand GoInTestCommand => new Command(async () => await this.ShowViewModel<MainTestViewModel>());

        #endregion

        #region Functions
        /// <summary>
        /// A failure while loading is caught, and the exception message is shown in an alert
        /// instead of leaving the handler.
        /// </summary>
        private async void LoadConfigurationParameters()
        {
            try
            {
                await this.ActiveController.LoadConfigurationParametersAtStartUpAsync(true);
            }
            catch (Exception ex)
            {
                UserDialogs.Alert($"Load configuration parameters FAILED: {ex.Message}");
            }
        }

        /// <summary>
        /// Start the field device entered in DeviceId and let it blink.
        /// </summary>
        /// <param name="obj">The command parameter (not used)</param>
        private async void IdentifyDevice(object obj)
        {
            // A non-numeric DeviceId stops here with an alert, before any controller call.
            if (!int.TryParse(this.DeviceId, out var deviceId))
            {
                UserDialogs.Alert("Invalid device id");
                return;
            }
            // The cast requires IdentifyV2 to be an IdentifyV2CharacteristicHandler, otherwise it
            // throws InvalidCastException; the device is started as an Actuator.
            var result = await ((IdentifyV2CharacteristicHandler)this.ActiveController.IdentifyV2).StartFieldDeviceAsync(FieldDeviceType.Actuator, (byte)deviceId, 10);    // blink for 10 seconds

            if (result)
                UserDialogs.Alert($"Device {deviceId} identified SUCCESSFULLY");
            else
                UserDialogs.Alert($"Device {deviceId} identification FAILED");
        }

        private async void SetDeviceGroup(object obj)
        {
            // DeviceId and GroupId must both parse as integers; if either fails, one shared alert
            // is shown.
            if (!int.TryParse(this.DeviceId, out var deviceId) || !int.TryParse(this.GroupId, out var groupValue))
            {
                UserDialogs.Alert("Invalid device or group id");
                return;
            }
            // The parsed integer is cast straight to GroupIdType and passed on.
            var groupId = (GroupIdType)groupValue;

            (var result, var actualGroup) = await this.ActiveController.GroupsManager.AddDeviceToGroupAsync(deviceId, groupId);

            // On failure the alert also shows actualGroup, the second value returned with the flag
            // by AddDeviceToGroupAsync.
            if (result)
                UserDialogs.Alert($"Group {groupId} configured SUCCESSFULLY on device {deviceId}");
            else
                UserDialogs.Alert($"Group {groupId}  configuration FAILED on device {deviceId} return group {actualGroup}");
        }

        /// <summary>
        /// EnableGrouping and DisableGrouping only forward to EcgDevicesManager and raise no
        /// notifications, so the page updates only after GetGroupingStatus or UpdateLiveData.
        /// </summary>
        private async void EnableGrouping(object obj)
        {
            await this.ActiveController.EcgDevicesManager.EnableGroupingMode();
        }

        private async void DisableGrouping(object obj)
        {
            await this.ActiveController.EcgDevicesManager.DisableGroupingMode();
        }

        /// <summary>
        /// Loads live data, then raises change notifications for all properties. The state
        /// properties are computed on read and would otherwise keep showing old values.
        /// </summary>
        private async void UpdateLiveData(object obj)
        {
            await this.ActiveController.LoadLiveDataPageFastAsync(true);
            await RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Refreshes the grouping status, then raises all properties again so IsGroupingEnabled and
        /// the addressing values are read again.
        /// </summary>
        private async void GetGroupingStatus(object obj)
        {
            await this.ActiveController.EcgDevicesManager.UpdateGroupingStatusAsync(true);
            await RaiseAllPropertiesChanged();
        }

        private void AddController()
        {
        }
        #endregion
    }
}
