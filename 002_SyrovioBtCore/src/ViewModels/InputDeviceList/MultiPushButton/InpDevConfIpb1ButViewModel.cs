/*
 * Models a one-button integrated push-button input device in the input-device list. It reads the
 * push-button configuration from the active controller, then fills channel A's display texts from
 * it: a function description and the target group in long and short form.
 * UpdateChannelConfigurationAsync must name the channel "A" before UpdateIpbConfiguration runs,
 * because that method finds the channel by this name. The identify image depends on whether any
 * channel is in identification mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList.MultiPushButton
{
    public class InpDevConfIpb1ButViewModel : InpDevConfIpbViewModel
    {

        public InpDevConfIpb1ButViewModel(InputDeviceListViewModel vm, IList<InpDevChannelViewModel> channels, byte deviceId, string name) : base(vm, channels, deviceId, name)
        {
        }

        /// <inheritdoc/>
        public override string FunctionSetDescription
        {
            get
            {
                string str = Utils.Utils.ConvertIpb1ButFunctionSetToDescription((IpbFunctionSets)FunctionSet);
                return str;
            }
        }

        /// <inheritdoc/>
        public override async System.Threading.Tasks.Task UpdateChannelConfigurationAsync()
        {
            IOrderedEnumerable<InpDevChannelViewModel> lsSorted = Channels.OrderBy(x => x.ChannelAddress);
            // The first channel in list order is labelled "A", so Channels must hold at least one
            // channel. A channel without this name would be skipped by the switch in
            // UpdateIpbConfiguration.
            Channels[0].ChannelName = "A";

            // The call returns a tuple, and only its second item is used as the configuration.
            // Both the working field and the saved field are set from it before the channel texts
            // are rebuilt.
            var intPbConf = await ActiveController.InpDevicesManager.InpDevBehaviours.GetIntegratedPbConfigurationAsync(true);
            _ipbConfiguration = intPbConf.Item2;
            _ipbConfigurationSaved = _ipbConfiguration;
            UpdateIpbConfiguration();
        }

        protected override string GetIntegratedPusButtonIdentifyImg()
        {
            // Any single channel in identification mode is enough to show the identifying image.
            if (Channels.Where(x => x.IsInIdentificationMode == true).Any())
            {
                return "inpdevs_ipb1but_identifycha.png";
            }
            else
            {
                return "inpdevs_ipb1but_identifynone.png";
            }
        }

        protected override void UpdateIpbConfiguration()
        {
            foreach (var ch in Channels)
            {
                switch (ch.ChannelName)
                {
                    case "A":
                        {
                            var pbc = _ipbConfiguration.ChannelA;
                            ch.ChannelFunctionSetDescription = PbcUtils.PbcChannelToDescription(pbc, false, true);

                            // The target is read as a bitmask of groups. 0xFFFF means all groups
                            // and 0x0000 means disabled. Otherwise the lowest of the first four
                            // bits that is set picks the group. For example, 0x0006 has bit 0
                            // clear and bit 1 set, so it gives "Group 2" with short text "2". A
                            // mask such as 0x0010 matches no branch, so the target stays "-".
                            ushort target = pbc.TargetGroupBitMask;
                            ch.PbcFunctionTarget = "-";
                            if (target == 0xFFFF)
                            {
                                ch.PbcFunctionTarget = Resources.AppResources.Grouping_AllGroups;
                                ch.PbcFunctionTargetShort = "All";
                            }
                            else if (target == 0x0000)
                            {
                                ch.PbcFunctionTarget = Resources.AppResources.PercentPickerDisabled;
                                ch.PbcFunctionTargetShort = ch.PbcFunctionTarget;
                            }
                            else if ((target & 0x0001) == 0x0001)
                            {
                                ch.PbcFunctionTarget = $"{Resources.AppResources.Grouping_Group} 1";
                                ch.PbcFunctionTargetShort = "1";
                            }
                            else if ((target & 0x0002) == 0x0002)
                            {
                                ch.PbcFunctionTarget = $"{Resources.AppResources.Grouping_Group} 2";
                                ch.PbcFunctionTargetShort = "2";
                            }
                            else if ((target & 0x0004) == 0x0004)
                            {
                                ch.PbcFunctionTarget = $"{Resources.AppResources.Grouping_Group} 3";
                                ch.PbcFunctionTargetShort = "3";
                            }
                            else if ((target & 0x0008) == 0x0008)
                            {
                                ch.PbcFunctionTarget = $"{Resources.AppResources.Grouping_Group} 4";
                                ch.PbcFunctionTargetShort = "4";
                            }
                            // nameof gives only the bare property name, for example
                            // "PbcFunctionTarget". The notification is raised on this view model,
                            // not on the channel.
                            RaisePropertyChanged(nameof(ch.ChannelFunctionSetDescription));
                            RaisePropertyChanged(nameof(ch.PbcFunctionTarget));
                            RaisePropertyChanged(nameof(ch.PbcFunctionTargetShort));
                        }
                        break;
                }
            }
        }


    }
}
