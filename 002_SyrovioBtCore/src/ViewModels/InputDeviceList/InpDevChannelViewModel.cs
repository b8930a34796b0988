/*
 * Represents one channel of an input device in the device list, with display text, icon and
 * background colour taken from its function type, position, address and identification or
 * selection state. For light sensors and motion detectors it also edits a raw parameter block.
 * Enabling or disabling, changing the action type and toggling target groups each rebuild DataRaw
 * through InpDevConfigurationParamers and then call SetLsPdDataRaw. SetLsPdDataRaw sends DataRaw
 * to the active controller and, only when that succeeds, copies bytes 1 and 2 back into
 * TargetGroups and Action. It then raises notifications for every derived property and publishes
 * configuration-change events. DataRaw, TargetGroups and Action are therefore shared state that
 * should be loaded before any of these write paths run.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList
{
    public class InpDevChannelViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Device this channel belongs to; it is the payload of the DeviceConfigurationChangedEvent
        /// published after a successful write.
        /// </summary>
        public byte DeviceId { get; set; }
        /// <summary>
        /// Bus address of the channel, shown in square brackets by ChannelDescription.
        /// </summary>
        public byte ChannelAddress { get; set; }
        public string ChannelName { get; set; }

        /// <summary>
        /// Kept as data only; none of the logic here reads ChannelType, since every type-dependent
        /// branch switches on FuncType.
        /// </summary>
        public FieldDeviceType ChannelType { get; set; }
        /// <summary>
        /// Chooses the icon, the name, the description format and which parameter block
        /// SetLsPdDataRaw writes.
        /// </summary>
        public InputChannelType FuncType { get; set; }
        /// <summary>
        /// One-based position shown for button channels in Name and ChannelDescription.
        /// </summary>
        public byte ChannelPos { get; set; }

        /// <summary>
        /// Is Device in identification mode
        /// </summary>
        private bool _isInIdentificationMode;
        /// <summary>
        /// The setter also raises IsSelected and BackcolorChannel because the cell colour depends
        /// on this flag.
        /// </summary>
        public bool IsInIdentificationMode
        {
            get
            {
                return _isInIdentificationMode;
            }
            set
            {
                _isInIdentificationMode = value;
                this.RaisePropertyChanged(() => this.IsInIdentificationMode);
                this.RaisePropertyChanged(() => this.IsSelected);
                this.RaisePropertyChanged(() => this.BackcolorChannel);
            }
        }

        /// <summary>
        /// Is Device selected (expanded)
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Backcolor depending on IsInIdentificationMode, IsSelected
        /// </summary>
        public Xamarin.Forms.Color BackcolorChannel
        {
            // Identification mode takes priority over selection. A selected cell gets the selected
            // colour on Android and a transparent background on other platforms.
            get
            {
                if (IsInIdentificationMode)
                    return Styles.DeviceListIdentifyCellBackgroundColor;
                else
                {
                    if (IsSelected)
                        return Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android ? Styles.DeviceListSelectedCellBackgroundColor : Xamarin.Forms.Color.Transparent;
                    else
                        return Styles.DeviceListCellBackgroundColor;
                }
            }
        }

        public string Icon
        {
            get
            {
                // Unknown and any enum value not listed fall back to the undefined-state image.
                switch (FuncType)
                {
                    case InputChannelType.ButtonSwitchInput:
                        return "inpdev_pb.png";

                    case InputChannelType.MotionDetector:
                        return "inpdev_pd.png";

                    case InputChannelType.LightSensor:
                        return "inpdev_ls.png";

                    case InputChannelType.Unknown:
                    default:
                        return "lightstateundefined.png";
                }
            }
        }

        public string Name
        {
            get
            {
                // Only button channels include their position in the name. Unknown and unlisted
                // values drop out of the switch to the unknown-type text.
                switch (FuncType)
                {
                    case Models.Enums.InputChannelType.ButtonSwitchInput:
                        return string.Format(AppResources.PbcFuncSet_PositionName, ChannelPos);

                    case Models.Enums.InputChannelType.MotionDetector:
                        return AppResources.InputDeveviceType_MotionDetector;

                    case Models.Enums.InputChannelType.LightSensor:
                        return AppResources.InputDeveviceType_LightSensor;
                }

                return AppResources.InputDeveviceType_Unknown;
            }
        }

        public InpDevChannelViewModel()
        {
            this.IsInIdentificationMode = false;
        }

        public string ChannelDescription
        {
            get
            {
                switch (FuncType)
                {
                    case Models.Enums.InputChannelType.ButtonSwitchInput:
                        // Example: ChannelPos 3 and ChannelAddress 17 give " 3. <formatted channel
                        // name> [17]", because {0,2} right-aligns the position to width 2.
                        return string.Format("{0,2}. {1} [{2}]", ChannelPos, string.Format(AppResources.PbcFuncSet_ChannelName, ChannelName), ChannelAddress);

                    case Models.Enums.InputChannelType.MotionDetector:
                    case Models.Enums.InputChannelType.LightSensor:
                        break;
                }

                // Sensor and unknown channels show only the address, for example "[17]".
                return "[" + ChannelAddress + "]";
            }
        }

        public string ChannelFunctionSetDescription { get; set; }

        public string PbcFunctionTarget { get; set; }
        public string PbcFunctionTargetShort { get; set; }
        /// <summary>
        /// Raw parameter block for a sensor channel. The code reads byte 1 as the target-group mask
        /// and byte 2 as the action, so it needs at least three bytes.
        /// </summary>
        public byte[] DataRaw { get; set; }
        /// <summary>
        /// Bit mask that every IsTargetGroupXXEnabled property and SensorEnabled decode through
        /// InpDevConfigurationParamers.
        /// </summary>
        public byte TargetGroups { get; set; }
        /// <summary>
        /// Full action byte; ActionType exposes only the bits inside ActionFlagbitMask.
        /// </summary>
        public byte Action { get; set; }

        public bool SensorEnabled
        {
            // Derived from TargetGroups each time it is read, so it changes only after
            // SetLsPdDataRaw refreshes TargetGroups.
            get => InpDevConfigurationParamers.IsTargetEnabled(TargetGroups);
            set
            {
                // Writes only when the requested state differs from the current mask. The async
                // call is not awaited, so the setter returns before the controller answers.
                if (value != InpDevConfigurationParamers.IsTargetEnabled(TargetGroups))
                {
                    SetLsPdEnableAsync(value);
                }
            }
        }
        public LsPdActionsFlags ActionType
        {
            // Masks Action down to its flag bits before the cast.
            get => (LsPdActionsFlags)(byte)(Action & InpDevConfigurationParamers.ActionFlagbitMask);
            // Fire-and-forget: the new value becomes visible through notifications once
            // SetLsPdDataRaw succeeds.
            set => SetLsPdActionTypeAsync(value);
        }

        /// <summary>
        /// Is Target Group 01 enabled
        /// </summary>
        public bool IsTargetGroup01Enabled => InpDevConfigurationParamers.IsTargetGroup01Enabled(TargetGroups);
        /// <summary>
        /// Is Target Group 02 enabled
        /// </summary>
        public bool IsTargetGroup02Enabled => InpDevConfigurationParamers.IsTargetGroup02Enabled(TargetGroups);
        /// <summary>
        /// Is Target Group 03 enabled
        /// </summary>
        public bool IsTargetGroup03Enabled => InpDevConfigurationParamers.IsTargetGroup03Enabled(TargetGroups);
        /// <summary>
        /// Is Target Group 04 enabled
        /// </summary>
        public bool IsTargetGroup04Enabled => InpDevConfigurationParamers.IsTargetGroup04Enabled(TargetGroups);
        /// <summary>
        /// Is Target Group All 04 enabled
        /// </summary>
        public bool IsTargetGroupAllEnabled => InpDevConfigurationParamers.IsTargetGroupAllEnabled(TargetGroups);

        /// <summary>
        /// Set LS/PD Enable
        /// NOTE when trying to disable last light sensor, and light regulation is active ask user if he/she want's to
        /// deactivate light regulation function
        /// </summary>
        /// <param name="value"></param>
        public async Task SetLsPdEnableAsync(bool value)
        {
            // The loading indicator stays up through any confirmation dialog and the controller
            // write, and is hidden at the end of the method.
            UserDialogs.ShowLoading(AppResources.PleaseWait);

            // Enabling always writes. For disabling, the branches below decide whether a write
            // happens.
            bool isWriteDataEnabled = value;
            bool forceLrConfigurationUpdate = false;

            if (!value) // Yes, if light sensor(s) should be disabled
            {
                // Confirmation is needed only when a light sensor is switched off while daylight
                // regulation is active.
                if (FuncType == InputChannelType.LightSensor && ActiveController.IsDayLightRegulationActive)
                {
                    // Light regulation function is enabled and there is only one or no light sensor active
                    if (ActiveController.NumberOfLightSensors == 1 || ActiveController.HowManyLsSensorAreActive == 1)
                    {
                        // Ask: are you realy sure?
                        if (await UserDialogs.ConfirmAsync(AppResources.AuthorizeDisableLastLsMessage, AppResources.AuthorizeDisableLastLsTitle, AppResources.Yes, AppResources.No))
                        {
                            // The user confirmed, so write the change and afterwards reload the
                            // controller configuration with
                            // LoadConfigurationParametersFastAsync(true).
                            isWriteDataEnabled = forceLrConfigurationUpdate = true;
                        }
                        else
                        {
                            // The user declined. TargetGroups still says enabled, so this setter
                            // finds no difference and writes nothing; the notification on the next
                            // line just moves the UI switch back on.
                            SensorEnabled = true;
                            await RaisePropertyChanged(nameof(SensorEnabled));
                        }
                    }
                    else
                    {
                        // more than one has been found to be active
                        // all right, let's proceed
                        isWriteDataEnabled = true;
                    }
                }
                else
                {
                    // always allowed to switch off, if light regulation is not active
                    isWriteDataEnabled = true;
                }
            }

            if (isWriteDataEnabled)
            {
                // Rebuilds the block for this channel type with the new enable state, then sends
                // it.
                DataRaw = InpDevConfigurationParamers.EnableDevice(DataRaw, FuncType, value);
                await SetLsPdDataRaw(FuncType);
            }

            // Only reached after a confirmed disable of the last active light sensor.
            if (forceLrConfigurationUpdate)
                await ActiveController.LoadConfigurationParametersFastAsync(true);

            UserDialogs.HideLoading();
        }

        public async Task SetLsPdActionTypeAsync(LsPdActionsFlags value)
        {
            // Compares against the whole Action byte and skips the controller round trip when they
            // match.
            if ((byte)value != Action)
            {
                UserDialogs.ShowLoading(AppResources.PleaseWait);
                DataRaw = InpDevConfigurationParamers.SetAction(DataRaw, FuncType, value);
                await SetLsPdDataRaw(FuncType);
                UserDialogs.HideLoading();
            }
        }

        public async Task SetLsPdDataRaw(InputChannelType inpDevType)
        {
            // On a false result nothing is copied back, no notifications are raised and no events
            // are published.
            if (await ActiveController.InpDevicesManager.InpDevBehaviours.SetParametersAsync(inpDevType, DataRaw))
            {
                // Only the two sensor types mirror bytes 1 and 2; for other types the
                // notifications below still fire with unchanged values.
                switch (inpDevType)
                {
                    case InputChannelType.MotionDetector:
                        {
                            TargetGroups = DataRaw[1];
                            Action = DataRaw[2];
                        }
                        break;

                    case InputChannelType.LightSensor:
                        {
                            TargetGroups = DataRaw[1];
                            Action = DataRaw[2];
                        }
                        break;
                }

                // Every property derived from TargetGroups or Action is re-announced, because all
                // of them may change after one write.
                await RaisePropertyChanged(nameof(SensorEnabled));
                await RaisePropertyChanged(nameof(TargetGroups));
                await RaisePropertyChanged(nameof(Action));
                await RaisePropertyChanged(nameof(ActionType));

                await RaisePropertyChanged(nameof(IsTargetGroup01Enabled));
                await RaisePropertyChanged(nameof(IsTargetGroup02Enabled));
                await RaisePropertyChanged(nameof(IsTargetGroup03Enabled));
                await RaisePropertyChanged(nameof(IsTargetGroup04Enabled));
                await RaisePropertyChanged(nameof(IsTargetGroupAllEnabled));

                EventAggregator.Publish<DeviceConfigurationChangedEvent, byte>(DeviceId);
                // Light sensors also publish LsActiveSensorChangeEvent, since their enabled state
                // affects how many light sensors count as active.
                if (inpDevType == InputChannelType.LightSensor)
                    EventAggregator.Publish<LsActiveSensorChangeEvent>();
            }
        }

        #region Commands

        private System.Windows.Input.ICommand _targetGroupToggleCommand;
        public System.Windows.Input.ICommand TargetGroupToggleCommand
        {
            get
            {
                // Created on first access and then reused; the string parameter from the view is
                // passed to TargetGroupToggle.
                return _targetGroupToggleCommand ?? (_targetGroupToggleCommand =
                    new Xamarin.Forms.Command<string>((Gp) => TargetGroupToggle(Gp)));
            }
        }
        /// <summary>
        /// Maps the command parameter "All" or "1" to "4" to a target-group flag; any other string
        /// maps to None and the write still goes ahead.
        /// </summary>
        private async void TargetGroupToggle(string group)
        {
            var targetGroup = TargetGroupsFlags.None;
            switch (group)
            {
                case "All":
                    targetGroup = TargetGroupsFlags.GroupAll;
                    break;

                case "1":
                    targetGroup = TargetGroupsFlags.Group01;
                    break;

                case "2":
                    targetGroup = TargetGroupsFlags.Group02;
                    break;

                case "3":
                    targetGroup = TargetGroupsFlags.Group03;
                    break;

                case "4":
                    targetGroup = TargetGroupsFlags.Group04;
                    break;

                default:
                    targetGroup = TargetGroupsFlags.None;
                    break;
            }

            UserDialogs.ShowLoading(AppResources.PleaseWait);
            // Toggles the chosen group and passes the current Action byte cast to
            // LsPdActionsFlags, so the action is written again together with the new mask.
            DataRaw = InpDevConfigurationParamers.ToggleTargetAndSetAction(
                DataRaw, FuncType, targetGroup, (LsPdActionsFlags)Action);
            await SetLsPdDataRaw(FuncType);
            UserDialogs.HideLoading();
        }

        #endregion Commands
    }
}
