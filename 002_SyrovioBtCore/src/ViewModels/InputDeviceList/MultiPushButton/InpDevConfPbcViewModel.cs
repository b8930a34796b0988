/*
 * Backs the configuration screen of a four-channel push-button coupler. It offers preset
 * behaviours, writes the chosen one to the device and reads it back, and shows each channel's
 * behaviour and target light group. UpdateChannelConfigurationAsync must run first: it labels the
 * channels A to D and loads the device configuration. UpdatePbcConfiguration, GetPbcIdentifyImg
 * and the write path all rely on those labels and that loaded configuration. A picker choice goes
 * through SetPbFunctionSetAsync, which either opens the detailed editor for the Customized preset
 * or writes the preset through WritePbcConfiguration.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Utils.MultiPushButton;
using Syrovio.Bt.Core.Utils;
using System.Windows.Input;
using Xamarin.Forms;
using Syrovio.Bt.Core.Resources;
using Acr.UserDialogs;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList.MultiPushButton
{
    public class InpDevConfPbcViewModel : InpDevConfMultiPbViewModel
    {
        /// <summary>
        /// Last configuration the device acknowledged, used by SetPbFunctionSetAsync to skip picks
        /// that match it; after every read-back it is the same object as _pbcConfiguration.
        /// </summary>
        private InpDevPbcConfiguration _pbcConfigurationSaved;
        private InpDevPbcConfiguration _pbcConfiguration;


        #region C'tor

        public InpDevConfPbcViewModel(InputDeviceListViewModel vm, System.Collections.Generic.IList<global::Syrovio.Bt.Core.ViewModels.InputDeviceList.InpDevChannelViewModel> channels, byte deviceId, string name)
              : base(channels, deviceId, name)
        {
            _pbcConfiguration = new InpDevPbcConfiguration(deviceId);
            _pbcConfigurationSaved = _pbcConfiguration;

            // Six presets are always offered. TunableWhite1chHcl is added only when the controller
            // supports HCL, and Customized only when advanced configuration is shown, so the list
            // holds six to eight entries.
            PbcFunctionSetList = new ObservableCollection<PickerItemViewModel>()
            {
                CreateVm(PbcFunctionSets.Default),
                CreateVm(PbcFunctionSets.TunableWhite2ch),
                CreateVm(PbcFunctionSets.Dimming2ch),
                CreateVm(PbcFunctionSets.Dimming4ch),
                CreateVm(PbcFunctionSets.SceneControl),
                CreateVm(PbcFunctionSets.LrResume),
            };
            if (IsHclSuppportedByController)
            {
                PbcFunctionSetList.Add(CreateVm(PbcFunctionSets.TunableWhite1chHcl));
            }
            if (IsAppShowedDevAdvancedConfigurationPbc)
            {
                PbcFunctionSetList.Add(CreateVm(PbcFunctionSets.Customized));
            }
        }
        #endregion

        #region Properties

        public IList<PickerItemViewModel> PbcFunctionSetList { get; set; }

        /// <summary>
        /// Each read of this property builds a new command that opens the detailed configuration
        /// view.
        /// </summary>
        public override ICommand MoreButtonCommand => new Command(async () => await MoreInfoButton());

        public override string FunctionSetDescription => Utils.Utils.ConvertPbcFunctionSetToDescription((PbcFunctionSets)FunctionSet);

        public override object FunctionSet
        {
            get
            {
                // Reports Default only when no configuration object exists.
                return _pbcConfiguration?.FunctionSet ?? PbcFunctionSets.Default;
            }
        }

        public override IList<PickerItemViewModel> FunctionSetList => PbcFunctionSetList;

        public override string IdentifyImg => GetPbcIdentifyImg();

        #endregion

        #region Commands

        /// <summary>
        /// Channels are labelled by ascending ChannelAddress, so addresses 3, 1, 4, 2 become 1=A,
        /// 2=B, 3=C, 4=D. At least four channels are needed, or the indexing throws. Labelling
        /// happens before the read because UpdatePbcConfiguration picks each channel's settings by
        /// these names.
        /// </summary>
        public override async Task UpdateChannelConfigurationAsync()
        {
            var orderedChannels = Channels.OrderBy(x => x.ChannelAddress).ToList();
            orderedChannels[0].ChannelName = "A";
            orderedChannels[1].ChannelName = "B";
            orderedChannels[2].ChannelName = "C";
            orderedChannels[3].ChannelName = "D";
            // Passing true bypasses the cache, so the labels are matched against the device's
            // current state. Item2 of the result holds the configuration.
            var pbcConfiguration = await ActiveController.InpDevicesManager.InpDevBehaviours.GetPbcConfigurationAsync(DeviceId, true);
            _pbcConfiguration = pbcConfiguration.Item2;
            _pbcConfigurationSaved = _pbcConfiguration;

            UpdatePbcConfiguration();
        }

        public override async Task SetPbFunctionSetAsync(object pbFunctionSet)
        {
            PbcFunctionSets newFunctionSet = (PbcFunctionSets)pbFunctionSet;
            // A null saved configuration makes the ?? compare the preset with itself, so nothing
            // happens until a configuration has been loaded. Re-picking the saved preset does
            // nothing as well.
            if (!newFunctionSet.Equals(_pbcConfigurationSaved?.FunctionSet ?? newFunctionSet))
            {
                // open/close the extended config editor
                if (newFunctionSet == PbcFunctionSets.Customized)
                {
                    if (IsAppShowedDevAdvancedConfigurationPbc)
                    {
                        await MoreInfoButton();
                    }
                    else
                    {
                        UserDialogs.Alert(AppResources.FunctionNotAvailable);
                    }
                } else {
                    // The preset is loaded by PbcUtils.LoadPbcFunctionSet into the result of
                    // _pbcConfiguration.Clone(), and that result is written. _pbcConfiguration
                    // therefore must not be null here, or the call throws.
                    await WritePbcConfiguration(PbcUtils.LoadPbcFunctionSet(_pbcConfiguration.Clone(), newFunctionSet));
                }
            }
        }

        private async Task MoreInfoButton()
        {
            await ShowViewModel<InpDevConfPbcDetailedViewModel>(new InpDevConfPbcDetailedViewParameters(isModal: false) { InpDevConfMultiPbViewModel = this });
        }

        private async Task WritePbcConfiguration(InpDevPbcConfiguration pbcConfig)
        {
            // A configuration for another device id is ignored, but the channel display below is
            // still refreshed.
            if (DeviceId == pbcConfig.Id)
            {
                //update requested values in configuration on device: but only if value has changed since last ack by device
                if (_pbcConfiguration == null)
                {
                    // With no local configuration, the request is copied in and becomes the saved
                    // state; nothing is sent to the device in this branch.
                    _pbcConfiguration = new InpDevPbcConfiguration();
                    _pbcConfiguration.Id = pbcConfig.Id;
                    PbUtils.CopyToPbConfiguration(pbcConfig, _pbcConfiguration);
                    _pbcConfigurationSaved = _pbcConfiguration;
                }
                else if (!_pbcConfiguration.Equals(pbcConfig))
                {
                    await ActiveController.InpDevicesManager.InpDevBehaviours.SetPbcConfigurationAsync(pbcConfig);

                    //There can be some delay in applying values on device
                    await Task.Delay(150);

                    // Reads again with the cache bypassed. The answer replaces both fields only
                    // when its Id matches DeviceId; otherwise the earlier values stay.
                    var pbcConfiguration2 = (await ActiveController.InpDevicesManager.InpDevBehaviours.GetPbcConfigurationAsync(DeviceId, true));  //do not read from cache

                    if (DeviceId == pbcConfiguration2.Item2.Id)
                    {
                        //use read back values
                        _pbcConfiguration = pbcConfiguration2.Item2;
                        _pbcConfigurationSaved = _pbcConfiguration;
                    }
                }
            }

            UpdatePbcConfiguration();
        }

        private void UpdatePbcConfiguration()
        {
            // Dereferences _pbcConfiguration, so a configuration must be loaded before this runs.
            // Channels without a name are skipped.
            foreach (var channel in Channels)
            {
                if (channel.ChannelName != null)
                {
                    PbConfiguration pbcChannel;
                    switch (channel.ChannelName)
                    {
                        case "B":
                            pbcChannel = _pbcConfiguration.ChannelB;
                            break;
                        case "C":
                            pbcChannel = _pbcConfiguration.ChannelC;
                            break;
                        case "D":
                            pbcChannel = _pbcConfiguration.ChannelD;
                            break;
                        case "A":
                        // Any name other than B, C or D, including A itself, shows channel A's
                        // settings.
                        default:
                            pbcChannel = _pbcConfiguration.ChannelA;
                            break;
                    }
                    channel.ChannelFunctionSetDescription = PbcUtils.PbcChannelToDescription(pbcChannel, false, true /* short */);
                    var groupBitMask = pbcChannel.TargetGroupBitMask;
                    // "-" stays as the long text when the mask is neither all, none nor holds any
                    // of groups 1 to 4. In that case PbcFunctionTargetShort keeps its previous
                    // value.
                    channel.PbcFunctionTarget = "-";
                    if (groupBitMask == (ushort)Groups.SyrovioGroupNumber.SyrovioGroupAll)
                    {
                        channel.PbcFunctionTarget = AppResources.Grouping_AllGroups;
                        channel.PbcFunctionTargetShort = "All";
                    } 
                    else
                    {
                        if (groupBitMask == (ushort)Groups.SyrovioGroupNumber.None)
                        {
                            channel.PbcFunctionTarget = AppResources.PercentPickerDisabled;
                            channel.PbcFunctionTargetShort = channel.PbcFunctionTarget;
                        } 
                        else
                        {
                            // Only the lowest of groups 1 to 4 present in the mask is shown, so a
                            // mask holding groups 2 and 3 reads "Group 2" with short text "2".
                            if ((groupBitMask & (ushort)Groups.SyrovioGroupNumber.SyrovioGroup1) 
                                == (ushort)Groups.SyrovioGroupNumber.SyrovioGroup1)
                            {
                                channel.PbcFunctionTarget = AppResources.Grouping_Group + " 1";
                                channel.PbcFunctionTargetShort = "1";
                            } 
                            else if ((groupBitMask & (ushort)Groups.SyrovioGroupNumber.SyrovioGroup2) 
                                == (ushort)Groups.SyrovioGroupNumber.SyrovioGroup2)
                            {
                                channel.PbcFunctionTarget = AppResources.Grouping_Group + " 2";
                                channel.PbcFunctionTargetShort = "2";
                            }
                            else if ((groupBitMask & (ushort)Groups.SyrovioGroupNumber.SyrovioGroup3) 
                                == (ushort)Groups.SyrovioGroupNumber.SyrovioGroup3)
                            {
                                channel.PbcFunctionTarget = AppResources.Grouping_Group + " 3";
                                channel.PbcFunctionTargetShort = "3";
                            }
                            else if ((groupBitMask & (ushort)Groups.SyrovioGroupNumber.SyrovioGroup4) 
                                == (ushort)Groups.SyrovioGroupNumber.SyrovioGroup4)
                            {
                                channel.PbcFunctionTarget = AppResources.Grouping_Group + " 4";
                                channel.PbcFunctionTargetShort = "4";
                            }
                        }
                    }
                    RaisePropertyChanged(nameof(InpDevChannelViewModel.ChannelFunctionSetDescription));
                    RaisePropertyChanged(nameof(InpDevChannelViewModel.PbcFunctionTarget));
                    RaisePropertyChanged(nameof(InpDevChannelViewModel.PbcFunctionTargetShort));
                }
            }
        }

        /// <summary>
        /// Only the first channel in identification mode decides the image. No such channel, or a
        /// name outside A to D, gives the "none" image.
        /// </summary>
        private string GetPbcIdentifyImg()
        {
            var identifiedChannel = Channels.Where(x => x.IsInIdentificationMode);
            if (identifiedChannel.Count() == 0)
            {
                return "inpdevs_pbcidentifynone.png";
            }
            switch (identifiedChannel.First().ChannelName)
            {
                case "A":
                    return "inpdevs_pbcidentifycha.png";
                case "B":
                    return "inpdevs_pbcidentifychb.png";
                case "C":
                    return "inpdevs_pbcidentifychc.png";
                case "D":
                    return "inpdevs_pbcidentifychd.png";
                default:
                    return "inpdevs_pbcidentifynone.png";
            }
        }

        #endregion

        /// <summary>
        /// Picker entries keep the enum value as their item and show the text from
        /// Utils.Utils.ConvertPbcFunctionSetToString. The option must be a PbcFunctionSets value,
        /// or the cast throws.
        /// </summary>
        private PickerItemViewModel CreateVm(System.Enum option)
        {
            string name = Utils.Utils.ConvertPbcFunctionSetToString((PbcFunctionSets)option);
            return new PickerItemViewModel(option, name);
        }
    }
}
