/*
 * Backs the configuration screen of an integrated push-button device. It offers a picker of preset
 * button behaviours, writes the chosen preset to the device and keeps the value the device reports
 * back. A picker choice enters through SetPbFunctionSetAsync, which builds a new configuration
 * from the current one and passes it to WriteIpbConfiguration. That method sends the
 * configuration, waits, reads the device again and stores the answer in both configuration fields.
 * UpdateIpbConfiguration and GetIntegratedPusButtonIdentifyImg are empty hooks that subclasses
 * override to refresh the view and supply an identify image.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public class InpDevConfIpbViewModel : InpDevConfMultiPbViewModel
    {
        /// <summary>
        /// Last configuration the device acknowledged. SetPbFunctionSetAsync compares the picked
        /// preset with its FunctionSet to decide whether a write is needed, and after each accepted
        /// read-back it refers to the same object as _ipbConfiguration.
        /// </summary>
        protected InpDevIpbConfiguration _ipbConfigurationSaved;
        protected InpDevIpbConfiguration _ipbConfiguration;


        #region C'tor

        public InpDevConfIpbViewModel(InputDeviceListViewModel vm, IList<InpDevChannelViewModel> channels,
              byte deviceId, string name)
              : base(channels, deviceId, name)
        {
            // Both fields start out pointing at one new configuration for this device id, so until
            // the first read-back FunctionSet reports whatever that new object holds.
            _ipbConfiguration = new InpDevIpbConfiguration(deviceId);
            _ipbConfigurationSaved = _ipbConfiguration;
            // Eight presets are always offered, and the controller's RTC support decides the rest:
            // with it the list has ten entries including the two G1G2 presets, without it nine
            // entries ending in SceneToggle.
            IpbFunctionSetList = new ObservableCollection<PickerItemViewModel>()
            {
                CreateVm(IpbFunctionSets.On),
                CreateVm(IpbFunctionSets.OnOff),
                CreateVm(IpbFunctionSets.OnOffDim),
                CreateVm(IpbFunctionSets.OnOffDimStartStopLr),
                CreateVm(IpbFunctionSets.OnOffDimStartStopLrGp1),
                CreateVm(IpbFunctionSets.OnOffDimGp2),
                CreateVm(IpbFunctionSets.OnOffDimGp3),
                CreateVm(IpbFunctionSets.OnOffDimGp4),
            };
            if(IsRtcSuppportedByController)
            {
                IpbFunctionSetList.Add(CreateVm(IpbFunctionSets.OnOffDimG1G2));
                IpbFunctionSetList.Add(CreateVm(IpbFunctionSets.OnOffDimG1G2withStartStopLr));
            }
            else
            {
                IpbFunctionSetList.Add(CreateVm(IpbFunctionSets.SceneToggle));
            }
        }
        #endregion

        #region Properties

        public IList<PickerItemViewModel> IpbFunctionSetList { get; set; }

        /// <summary>
        /// Returns null, so this view model offers no more-info action.
        /// </summary>
        public override ICommand MoreButtonCommand => null;

        public override string FunctionSetDescription => Utils.Utils.ConvertIpb1ButFunctionSetToDescription((IpbFunctionSets)FunctionSet);

        /// <summary>
        /// Falls back to OnOffDimStartStopLr only when no configuration object exists.
        /// </summary>
        public override object FunctionSet => _ipbConfiguration?.FunctionSet ?? IpbFunctionSets.OnOffDimStartStopLr;

        public override IList<PickerItemViewModel> FunctionSetList => IpbFunctionSetList;

        public override string IdentifyImg => GetIntegratedPusButtonIdentifyImg();
        #endregion

        #region Commands

        /// <summary>
        /// Does nothing here, so no channel labels or device configuration are read by this method.
        /// </summary>
        public override async Task UpdateChannelConfigurationAsync()
        {
        }
        public override async Task SetPbFunctionSetAsync(object pbFunctionSet)
        {
            IpbFunctionSets newFunctionSet = (IpbFunctionSets)pbFunctionSet;
            // When nothing has been saved yet, the ?? makes the preset compare equal to itself and
            // nothing is written. For example, if OnOff is saved, picking OnOffDim writes, while
            // picking OnOff again returns at once.
            if (!newFunctionSet.Equals(_ipbConfigurationSaved?.FunctionSet ?? newFunctionSet))
            {
                // The preset is loaded by IpbUtils.LoadIpbFunctionSet into the result of
                // _ipbConfiguration.Clone(), and that result is what gets written.
                await WriteIpbConfiguration(IpbUtils.LoadIpbFunctionSet(_ipbConfiguration.Clone(), newFunctionSet));
            }
        }

        private async Task WriteIpbConfiguration(InpDevIpbConfiguration ipbConfig)
        {
            // A configuration carrying another device id changes nothing here, though the view
            // hook below still runs.
            if (DeviceId == ipbConfig.Id)
            {
                //update requested values in configuration on device: but only if value has changed since last ack by device
                if (_ipbConfiguration == null)
                {
                    // With no local configuration, the request is only copied in as the saved
                    // state; nothing is sent to the device in this branch.
                    _ipbConfiguration = new InpDevIpbConfiguration(ipbConfig.Id);
                    PbUtils.CopyToPbConfiguration(ipbConfig, _ipbConfiguration);
                    _ipbConfigurationSaved = _ipbConfiguration;
                }
                else if (!_ipbConfiguration.Equals(ipbConfig))
                {
                    await ActiveController.InpDevicesManager.InpDevBehaviours.SetIntegratedPbConfigurationAsync(ipbConfig);

                    //There can be some delay in applying values on device
                    await Task.Delay(150);

                    // This read takes no device id, so the answer is accepted only when its Id
                    // matches this device; otherwise both fields keep their earlier values.
                    var ipbConfiguration2 = (await ActiveController.InpDevicesManager.InpDevBehaviours.GetIntegratedPbConfigurationAsync(true));  //do not read from cache

                    if (DeviceId == ipbConfiguration2.Item2.Id)
                    {
                        //use read back values
                        _ipbConfiguration = ipbConfiguration2.Item2;
                        _ipbConfigurationSaved = _ipbConfiguration;
                    }
                }
            }

            // Runs on every path, including ignored and unchanged requests, so subclasses always
            // get a chance to refresh the view.
            UpdateIpbConfiguration();
        }

        protected virtual void UpdateIpbConfiguration() { }

        /// <summary>
        /// The base version returns an empty string, so IdentifyImg stays empty unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual string GetIntegratedPusButtonIdentifyImg()
        {
            return "";
        }

        #endregion

        /// <summary>
        /// Picker entries keep the enum value as their item and show the text from
        /// Utils.Utils.ConvertIpbFunctionSetToString. The option must be an IpbFunctionSets value,
        /// or the cast throws.
        /// </summary>
        private PickerItemViewModel CreateVm(System.Enum option)
        {
            string name = Utils.Utils.ConvertIpbFunctionSetToString((IpbFunctionSets)option);
            return new PickerItemViewModel(option, name);
        }

        private void MoreInfoButton()
        {
            ShowViewModel<InpDevConfPbcDetailedViewModel>(new InpDevConfPbcDetailedViewParameters(isModal: false) { InpDevConfMultiPbViewModel = this });
        }
    }
}
