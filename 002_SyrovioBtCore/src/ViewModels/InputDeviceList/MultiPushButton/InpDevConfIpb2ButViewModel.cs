/*
 * Models a two-button integrated push-button input device in the input-device list. It labels the
 * first two channels "A" and "B" and reads the push-button configuration from the active
 * controller. It chooses the identify image from the name of the channel that is being identified.
 */
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList.MultiPushButton
{
    public class InpDevConfIpb2ButViewModel : InpDevConfIpbViewModel
    {
        public InpDevConfIpb2ButViewModel(InputDeviceListViewModel vm, IList<InpDevChannelViewModel> channels, byte deviceId, string name) : base(vm, channels, deviceId, name)
        {
        }

        /// <inheritdoc/>
        public override string FunctionSetDescription
        {
            get
            {
                string str = Utils.Utils.ConvertIpb2ButFunctionSetToDescription((IpbFunctionSets)FunctionSet);
                return str;
            }
        }

        /// <inheritdoc/>
        public override async System.Threading.Tasks.Task UpdateChannelConfigurationAsync()
        {
            IOrderedEnumerable<InpDevChannelViewModel> lsSorted = Channels.OrderBy(x => x.ChannelAddress);
            // Channels must hold at least two entries, and names are given by list position.
            Channels[0].ChannelName = "A";
            Channels[1].ChannelName = "B";

            var intPbConf = await ActiveController.InpDevicesManager.InpDevBehaviours.GetIntegratedPbConfigurationAsync(true);
            _ipbConfiguration = intPbConf.Item2;
            _ipbConfigurationSaved = _ipbConfiguration;
        }

        protected override string GetIntegratedPusButtonIdentifyImg()
        {
            var channelIdentify = Channels.Where(x => x.IsInIdentificationMode == true);

            if (channelIdentify.Count() == 0)
            {
                return "inpdevs_ipb2but_identifynone.png";
            }
            else
            {
                // If several channels are in identification mode, the first one in Channels order
                // decides the image. A name other than "A" or "B" falls back to the no-identify
                // image.
                switch(channelIdentify.First().ChannelName)
                {
                    case "A":
                        return "inpdevs_ipb2but_identifycha.png";

                    case "B":
                        return "inpdevs_ipb2but_identifychb.png";

                    default:
                        return "inpdevs_ipb2but_identifynone.png";
                }
            }
        }
    }
}
