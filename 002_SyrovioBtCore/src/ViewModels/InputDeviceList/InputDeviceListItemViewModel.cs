/*
 * One row of the input device list. It groups the channel view models of a single device and
 * derives the name, description, image, expandability and background colour from the device type
 * and channel states. The constructor creates a multi-push-button configuration view model, and
 * the function-set properties and the More button are forwarded to it.
 * UpdateChannelConfigurationAsync refreshes from the controller: it delegates for button channels,
 * reads raw parameter blocks for sensor channels, then raises notifications. IdentifyCell
 * highlights the row, and optionally one channel, for a delay. It uses a CancellationTokenSource
 * shared by all rows, so starting or cancelling an identification stops any one that is running.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.InputDeviceList.MultiPushButton;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList
{
    public class InputDeviceListItemViewModel : ConnectionBaseViewModel
    {
        private bool _isSelected;
        private bool _isInIdentificationMode;

        /// <summary>
        /// Static, so every row shares it. The constructor creates one only if none exists yet, and
        /// IdentifyCell replaces it for each new identification.
        /// </summary>
        private static CancellationTokenSource _tokenSource;

        private InputDeviceType _funcMultiType;
        private InputDeviceListViewModel _vmBase;
        public InputDeviceListViewModel VmBase => _vmBase;

        private InpDevConfMultiPbViewModel _inpDevConfMultiPbViewModel;
        public byte ControllerId { get; set; }
        public byte DeviceId { get; set; }

        /// <summary>
        /// Identify address is minimum address of all channels
        /// </summary>
        public byte IdentifyAddress => InputDeviceChannels.Min(x => x.ChannelAddress);

        public FieldDeviceType DeviceType { get; set; }

        /// <summary>
        /// Device ID text followed by the display name of the multi-device type; it is also handed
        /// to the child view model at construction.
        /// </summary>
        public string Name => Utils.Utils.ConvertIdInString(DeviceId) + TextConverters.VirtualInputDeviceTypeDisplayedName(FuncMultiType);

        public string Description
        {
            get
            {
                var s = "";

                // Goes through the channel types in the order Enum.GetValues returns them.
                // Example: two button channels and one light sensor give "2 <button name>; 1
                // <sensor name>; " with a trailing separator, and no channels give "".
                foreach (InputChannelType fctType in Enum.GetValues(typeof(InputChannelType)))
                {
                    int count = InputDeviceChannels.Count(x => x.FuncType == fctType);
                    if (count > 0)
                    {
                        s += $"{count} {TextConverters.InputDeviceTypeToDisplayedName(fctType)}; ";
                    }
                }
                return s;
            }
        }

        public InputDeviceType FuncMultiType
        {
            get => _funcMultiType;
            // Only FuncMultiType is announced here. Image, IsExpandable and the other dependent
            // properties are refreshed by UpdateChannelConfigurationAsync and SetDeviceValues.
            set
            {
                this._funcMultiType = value;
                RaisePropertyChanged(nameof(FuncMultiType));
            }
        }

        public ObservableCollectionEx<InpDevChannelViewModel> InputDeviceChannels { get; set; }

        public string Image
        {
            get
            {
                switch (FuncMultiType)
                {
                    case InputDeviceType.MultiIntegrated: // 2Bt devices
                        return "inpdevs_integrated.png";

                    case InputDeviceType.MultiPushButton:
                        return "inpdevs_pbc.png";

                    case InputDeviceType.MultiLsPd:
                        if (IsInpDevAdvancedListViewSupported)
                        {
                            // Image chosen by the number of enabled sensor channels. Index 0 is
                            // read only when that count is neither 0 nor 2, so at least one
                            // channel exists. Example: channels [light sensor enabled, motion
                            // detector disabled] give count 1, the first channel is a light sensor
                            // and is enabled, so "inpdevs_ls1pd0.png".
                            switch(InputDeviceChannels.Count(x => x.SensorEnabled))
                            {
                                case 0:
                                    return "inpdevs_ls0pd0.png";
                                case 2:
                                    return "inpdevs_lspd.png";
                                default:
                                    if (InputDeviceChannels[0].FuncType == InputChannelType.MotionDetector)
                                    {
                                       return InputDeviceChannels[0].SensorEnabled ? "inpdevs_ls0pd1.png" : "inpdevs_ls1pd0.png";
                                    }
                                    else
                                    {
                                       return InputDeviceChannels[0].SensorEnabled ? "inpdevs_ls1pd0.png" : "inpdevs_ls0pd1.png";
                                    }
                            }
                        }
                        else
                            return "inpdevs_lspd.png";

                    case InputDeviceType.PushButton:
                        return "inpdev_pb.png";

                    case InputDeviceType.MotionDetector:
                        return "inpdev_pd.png";

                    case InputDeviceType.LightSensor:
                        return "inpdev_ls.png";

                    case InputDeviceType.Unknown:
                    default:
                        return "lightstateundefined.png";
                }
            }
        }

        public Xamarin.Forms.Color BackcolorTitle
        {
            get
            {
                // Same priority as the channel cells: identification first, then selection, and
                // the selected colour only on Android.
                if (IsInIdentificationMode)
                    return Styles.DeviceListIdentifyCellBackgroundColor;
                else
                {
                    if (IsSelected)
                        return Xamarin.Forms.Device.RuntimePlatform == Device.Android ? Styles.DeviceListSelectedCellBackgroundColor : Xamarin.Forms.Color.Transparent;
                    else
                        return Styles.DeviceListCellBackgroundColor;
                }
            }
        }

        /// <summary>
        /// These members forward to the child view model created in the constructor, which exists
        /// for every device type.
        /// </summary>
        public string PbIdentifyImg => _inpDevConfMultiPbViewModel.IdentifyImg;
        public IList<PickerItemViewModel> PbFunctionSetList => _inpDevConfMultiPbViewModel.FunctionSetList;

        public object PbFunctionSet
        {
            get => _inpDevConfMultiPbViewModel.FunctionSet;
            // Fire-and-forget. PbFunctionSet and PbFunctionSetDescription are re-announced only
            // after the child has finished setting the function set.
            set => SetPbFunctionSet(value);
        }

        private async void SetPbFunctionSet(object pbFunctionSet)
        {
            await _inpDevConfMultiPbViewModel.SetPbFunctionSetAsync(pbFunctionSet);
            await RaisePropertyChanged(() => PbFunctionSet);
            await RaisePropertyChanged(() => PbFunctionSetDescription);
        }

        public string PbFunctionSetDescription => _inpDevConfMultiPbViewModel.FunctionSetDescription;
        /// <summary>
        /// The More button shows only when the child provides a command.
        /// </summary>
        public bool IsPbMoreInfoButtonVisible => _inpDevConfMultiPbViewModel.MoreButtonCommand != null; // returns false if FunctionSet can't be selected manually
        public ICommand PbMoreInfoButtonCommand => _inpDevConfMultiPbViewModel.MoreButtonCommand;


        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // IsExpanded and BackcolorTitle depend on selection, so they are raised together
                // with it.
                _isSelected = value;
                RaisePropertyChanged(() => this.IsSelected);
                RaisePropertyChanged(() => this.IsExpanded);
                RaisePropertyChanged(() => this.BackcolorTitle);
            }
        }

        /// <summary>
        /// A row expands only when it is selected and its type allows expansion.
        /// </summary>
        public bool IsExpanded => IsExpandable && _isSelected;

        public bool IsExpandable
        {
            get
            {
                // Integrated and multi-push-button devices always expand,
                // light-sensor/motion-detector devices only when the advanced list view is
                // supported, and single-type devices never do.
                switch (FuncMultiType)
                {
                    case InputDeviceType.MultiIntegrated:
                    case InputDeviceType.MultiPushButton:
                        return true;

                    case InputDeviceType.MultiLsPd:
                        return IsInpDevAdvancedListViewSupported;

                    case InputDeviceType.Unknown:
                    default:
                        return false;
                }
            }
        }

        public bool IsInIdentificationMode
        {
            get => _isInIdentificationMode;
            set
            {
                _isInIdentificationMode = value;
                RaisePropertyChanged(() => this.IsInIdentificationMode);
                RaisePropertyChanged(() => this.IsSelected);
                RaisePropertyChanged(() => this.IsExpanded);
                RaisePropertyChanged(() => this.BackcolorTitle);
            }
        }

        public InputDeviceListItemViewModel(InputDeviceListViewModel vm, InputDeviceType funcMultiType, byte deviceId)
        {
            _vmBase = vm;
            // Only the first row constructed creates the shared token source; later rows reuse it.
            _tokenSource = _tokenSource ?? new CancellationTokenSource();
            this._funcMultiType = funcMultiType;
            InputDeviceChannels = new Common.ObservableCollectionEx<InpDevChannelViewModel>();
            DeviceId = deviceId;
            // This must come after the type, channel collection and DeviceId are set, because Name
            // and the child's constructor use them. The child gets the same collection instance,
            // so channels added later are visible to it.
            _inpDevConfMultiPbViewModel = CreateInpDevMultiPbViewModelInstance();
            SetDeviceValues();
            RaisePropertyChanged(() => this.IsSelected);
        }

        private InpDevConfMultiPbViewModel CreateInpDevMultiPbViewModelInstance()
        {
            switch (FuncMultiType)
            {
                case InputDeviceType.MultiIntegrated:
                    // Integrated devices get the two-button variant on DaliEcoRtcBt controllers
                    // and the one-button variant otherwise. Every other type, including sensor and
                    // single devices, falls to the push-button view model.
                    if (ActiveController.Type == ControllerTypes.DaliEcoRtcBt)
                        return new InpDevConfIpb2ButViewModel(_vmBase, InputDeviceChannels, DeviceId, Name);
                    else
                        return new InpDevConfIpb1ButViewModel(_vmBase, InputDeviceChannels, DeviceId, Name);

                case InputDeviceType.MultiPushButton:
                default:
                    return new InpDevConfPbcViewModel(_vmBase, InputDeviceChannels, DeviceId, Name);
            }
        }

        /// <summary>
        /// This method notifies the UI about changed device values
        /// </summary>
        private void SetDeviceValues()
        {
            RaisePropertyChanged(() => this.Name);
            RaisePropertyChanged(() => this.Description);
            RaisePropertyChanged(() => this.IsExpandable);
        }

        public async Task UpdateChannelConfigurationAsync()
        {
            // Each device type refreshes in its own way; the notifications at the end are raised
            // for all of them.
            switch (FuncMultiType)
            {
                case InputDeviceType.MultiIntegrated:
                    if (IsIntegratedInputDeviceAdvancedConfigurationSupported)
                    {
                        foreach (var ch in InputDeviceChannels)
                        {
                            switch (ch.FuncType)
                            {
                                case InputChannelType.ButtonSwitchInput:
                                    // The child refresh runs once for each button channel found in
                                    // the collection.
                                    await _inpDevConfMultiPbViewModel.UpdateChannelConfigurationAsync();
                                    await RaisePropertyChanged(nameof(PbFunctionSet));
                                    await RaisePropertyChanged(nameof(PbFunctionSetDescription));
                                    break;

                                case InputChannelType.MotionDetector:
                                    break;

                                case InputChannelType.LightSensor:
                                    break;
                            }
                        }
                    }
                    break;

                case InputDeviceType.MultiPushButton:
                    await _inpDevConfMultiPbViewModel.UpdateChannelConfigurationAsync();
                    await RaisePropertyChanged(nameof(PbFunctionSet));
                    await RaisePropertyChanged(nameof(PbFunctionSetDescription));
                    break;

                case InputDeviceType.MultiLsPd:
                    if (IsInpDevAdvancedListViewSupported)
                    {
                        foreach (var ch in InputDeviceChannels)
                        {
                            switch (ch.FuncType)
                            {
                                case InputChannelType.MotionDetector:
                                    // Item2 of the result is the raw parameter block. Bytes 1 and
                                    // 2 are mirrored into TargetGroups and Action, as
                                    // SetLsPdDataRaw does after a write.
                                    ch.DataRaw = (await ActiveController.InpDevicesManager.InpDevBehaviours.GetParametersAsync(ch.FuncType, ch.DeviceId, true)).Item2;
                                    ch.TargetGroups = ch.DataRaw[1];
                                    ch.Action = ch.DataRaw[2];
                                    break;

                                case InputChannelType.LightSensor:
                                    ch.DataRaw = (await ActiveController.InpDevicesManager.InpDevBehaviours.GetParametersAsync(ch.FuncType, ch.DeviceId, true)).Item2;
                                    ch.TargetGroups = ch.DataRaw[1];
                                    ch.Action = ch.DataRaw[2];
                                    break;
                            }
                        }
                    }
                    break;
            }

            // Announces the row-level properties so the name, counts and image reflect the
            // refreshed channel states.
            await RaisePropertyChanged(() => this.Name);
            await RaisePropertyChanged(() => this.Description);
            await RaisePropertyChanged(() => this.FuncMultiType);
            await RaisePropertyChanged(() => this.Image);
            await RaisePropertyChanged(() => this.DeviceId);
        }

        /// <summary>
        /// Passing an address highlights that channel too; cancelAction true, or a call while
        /// already identifying, only ends the current identification.
        /// </summary>
        public async Task IdentifyCell(int address = -1, bool cancelAction = false)
        {
            InpDevChannelViewModel ch = new InpDevChannelViewModel();
            // Cancels whichever identification is running in any row, so its pending delay ends
            // early.
            _tokenSource?.Cancel();
            if (address >= 0)
                ch = InputDeviceChannels.First(x => x.ChannelAddress == address);
            // Example: a second tap on this row during identification cancels the first call's
            // delay (logged at 798), skips this block and falls through to the reset; the first
            // call then resets as well.
            if (!IsInIdentificationMode && !cancelAction)
            {
                IsSelected = true;
                IsInIdentificationMode = true;
                if (ch != null)
                {
                    ch.IsInIdentificationMode = true;
                    await RaisePropertyChanged(() => this.PbIdentifyImg);
                }
                // A new source replaces the shared one, so the next IdentifyCell from any row can
                // cancel this delay.
                _tokenSource = new CancellationTokenSource();
                try
                {
                    // Waits MeasureConverter.TimeInMs(255) milliseconds unless cancelled.
                    // Cancellation is caught and logged, so the reset below always runs.
                    await Task.Delay(MeasureConverter.TimeInMs(255), _tokenSource.Token);
                }
                catch (TaskCanceledException fail)
                {
                    Helpers.Logger.Current.Exception($"Exception in Task {nameof(IdentifyCell)}", fail);
                }
                catch (Exception ex)
                {
                    Helpers.Logger.Current.Exception($"Exception in {nameof(IdentifyCell)}", ex);
                }
            }
            // Identification ends both after the delay and on every early exit through the
            // conditions above.
            IsInIdentificationMode = false;
            if (ch != null)
            {
                ch.IsInIdentificationMode = false;
                await RaisePropertyChanged(() => this.PbIdentifyImg);
            }
        }
    }
}
