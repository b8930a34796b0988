/*
 * Collects the input channels a controller reports and groups them into devices, each given a
 * derived functional type. InputDevicesList_UpdateAsync reads the external capabilities parameter
 * and, when the advanced integrated-input feature is supported, the integrated capabilities
 * parameter. Only when every read succeeds does it rebuild the channel list, then the device list
 * from it, then each device's type. The three steps must run in that order because each one reads
 * the list the previous one built. Integrated channels come from the controller or from a
 * per-controller-type table, and they precede external channels.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
	public class InputDevicesManager
    {
        /// <summary>
        /// Flat channel list with integrated channels first and external ones after; the same
        /// instance is cleared and refilled on each successful update.
        /// </summary>
        public List<IInputDevice> InputChannelsList { get; set; }
        /// <summary>
        /// One entry per distinct DeviceId; a new list is assigned on each update, so references to
        /// the old list keep the old devices.
        /// </summary>
        public List<InputDeviceMultipleChannel> InputDevicesList { get; set; }

        /// <summary>
        /// Chooses the hard-coded integrated channels when the advanced integrated-input feature is
        /// not supported.
        /// </summary>
        private ControllerTypes _controllerType;
        private IAppConfigurationService _appConfigurationService;

        private InputDeviceCapabilities _inpDevCapabilities;
        private IntegratedInputCapabilities _integratedInputCapabilities;
        private InputDeviceBehaviours _inpDevBehaviours;
        public virtual Devices.InputDeviceBehaviours InpDevBehaviours
        {
            get
            {
                return _inpDevBehaviours;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parameterHandler"></param>
        /// <param name="controllerType"></param>
        public InputDevicesManager(IPcsParameterHandler parameterHandler, ControllerTypes controllerType)
        {
            _controllerType = controllerType;
            // Resolved once here, but the feature check runs again on every update and every
            // channel-list rebuild.
            _appConfigurationService = ServiceUtils.GetService<IAppConfigurationService>();

            _inpDevCapabilities = new InputDeviceCapabilities(parameterHandler);
            _integratedInputCapabilities = new IntegratedInputCapabilities(parameterHandler);
            _inpDevBehaviours = new InputDeviceBehaviours(parameterHandler);
        }

        public async Task<bool> InputDevicesList_UpdateAsync(bool forceLoad = false)
        {
            // The &= means a failure of either read makes rd false; both reads still run, because
            // the awaited call on the right of &= is always evaluated.
            bool rd = await _inpDevCapabilities.GetParameterAsync(forceLoad);
            if (_appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.IntegratedInputDeviceAdvancedConfiguration))
            {
                rd &= await _integratedInputCapabilities.GetParameterAsync(forceLoad);
            }

            // On failure both lists keep their contents from the last successful update, or stay
            // null if none has succeeded yet.
            if (rd)
            {
                UpdateInputChannelsList();
                UpdateInputDevicesList();
                UpdateInputDeviceFunctionalType();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every hard-coded channel belongs to DeviceId 0, so together they form one integrated
        /// device. Controller types not listed here add no channels.
        /// </summary>
        private void AddIntegratedInputChannelHardCoded(IList<IInputDevice> chList)
        {
            switch (_controllerType)
            {
                case ControllerTypes.LuxEyeSwitch:
                case ControllerTypes.LuxEyeDali:
                    chList.Add(new InputDeviceChannel { DeviceType = FieldDeviceType.InputDevice, DeviceId = 0, FuncType = InputChannelType.ButtonSwitchInput, ChannelAddress = 0x80 });
                    chList.Add(new InputDeviceChannel { DeviceType = FieldDeviceType.InputDevice, DeviceId = 0, FuncType = InputChannelType.LightSensor, ChannelAddress = 0x81 });
                    chList.Add(new InputDeviceChannel { DeviceType = FieldDeviceType.InputDevice, DeviceId = 0, FuncType = InputChannelType.MotionDetector, ChannelAddress = 0x82 });
                    break;
                case ControllerTypes.DaliAcuBt:
                case ControllerTypes.DaliEcoBt:
                    chList.Add(new InputDeviceChannel { DeviceType = FieldDeviceType.InputDevice, DeviceId = 0, FuncType = InputChannelType.ButtonSwitchInput, ChannelAddress = 0x80 });
                    break;
                case ControllerTypes.DaliEcoRtcBt:
                    chList.Add(new InputDeviceChannel { DeviceType = FieldDeviceType.InputDevice, DeviceId = 0, FuncType = InputChannelType.ButtonSwitchInput, ChannelAddress = 0x80 });
                    chList.Add(new InputDeviceChannel { DeviceType = FieldDeviceType.InputDevice, DeviceId = 0, FuncType = InputChannelType.ButtonSwitchInput, ChannelAddress = 0x81 });
                    break;
            }
        }

        /// <summary>
        /// Copies each capability entry into a new channel object field by field; a null or empty
        /// input list adds nothing.
        /// </summary>
        private void AddChannelList(IList<InputDeviceCapabilities.DeviceBase> chListIn, IList<IInputDevice> chListOut)
        {
            if (chListIn != null && chListIn.Count > 0)
            {
                foreach (var devCh in chListIn)
                {
                    chListOut.Add(new InputDeviceChannel
                    {
                        DeviceType = devCh.DeviceType,
                        DeviceId = devCh.DeviceID,
                        FuncType = devCh.FuncType,
                        ChannelAddress = devCh.Address
                    });
                }
            }
        }
        private void UpdateInputChannelsList()
        {
            // Clearing instead of replacing keeps the same list instance for anyone holding
            // InputChannelsList.
            if (InputChannelsList == null)
            {
                InputChannelsList = new List<IInputDevice>();
            }
            else
            {
                InputChannelsList.Clear();
            }

            // The integrated channels are added first, so their devices come first in
            // InputDevicesList.
            if (_appConfigurationService.IsControllerFeatureSupported(ControllerFeaturesType.IntegratedInputDeviceAdvancedConfiguration))
            {
                //integrated input channel list
                AddChannelList(_integratedInputCapabilities.InputChannelsList, InputChannelsList);
            }
            else
            {
                //hard coded channel list
                AddIntegratedInputChannelHardCoded(InputChannelsList);
            }

            //external input channel list
            AddChannelList(_inpDevCapabilities.InputChannelsList, InputChannelsList);
        }

        private void UpdateInputDevicesList()
        {
            InputDevicesList = new List<InputDeviceMultipleChannel>();

            foreach (var inpCh in InputChannelsList)
            {
                // A device is created on the first channel with its DeviceId, so devices appear in
                // first-seen order. That first channel also sets the device's DeviceType. FuncType
                // stays Unknown until UpdateInputDeviceFunctionalType runs.
                if (InputDevicesList.Where(x => x.DeviceId == inpCh.DeviceId).Count() == 0)
                {
                    InputDevicesList.Add(new InputDeviceMultipleChannel { ControllerId = 0, DeviceType = inpCh.DeviceType, FuncType = InputDeviceType.Unknown, DeviceId = inpCh.DeviceId });
                }

                var inputDevice = InputDevicesList.Where(x => x.DeviceId == inpCh.DeviceId).First();
                // ChannelPos is the 1-based position of the channel within its device, in
                // channel-list order; three channels on device 5 get 1, 2 and 3. ChannelType is
                // copied from the channel's DeviceType.
                inputDevice.ChannelList.Add(new InputChannel { DeviceId = inpCh.DeviceId, ChannelAddress = inpCh.ChannelAddress, ChannelType = inpCh.DeviceType, ChannelPos = (byte)(inputDevice.ChannelList.Count + 1), FuncType = inpCh.FuncType });
            }
        }

        private void UpdateInputDeviceFunctionalType()
        {
            foreach (var inDev in InputDevicesList)
            {
                // DeviceId 0 is always MultiIntegrated, whatever its channels are.
                if (inDev.DeviceId == 0)
                {
                    inDev.FuncType = InputDeviceType.MultiIntegrated;
                    continue;
                }

                // Groups the device's channels by FuncType with a count for each group. For
                // example, two ButtonSwitchInput channels give one group with Nr 2, which becomes
                // MultiPushButton. The query is lazy, so each Count, First or Any call runs the
                // grouping again.
                var groupList = inDev.ChannelList.GroupBy(channel => channel.FuncType, (type, channels) => new { Key = type, Nr = channels.Count() });
                // A device with no channels keeps whatever FuncType it already has.
                if (groupList.Count() == 0)
                {
                    continue;
                }

                if (groupList.Count() == 1)
                {
                    var item = groupList.First();
                    switch (item.Key)
                    {
                        case InputChannelType.ButtonSwitchInput:
                            // Each group holds at least one channel, so these two branches cover
                            // every button count.
                            if (item.Nr == 1)
                            {
                                inDev.FuncType = InputDeviceType.PushButton;
                            }
                            else if (item.Nr > 1)
                            {
                                inDev.FuncType = InputDeviceType.MultiPushButton;
                            }
                            break;
                        case InputChannelType.MotionDetector:
                            inDev.FuncType = InputDeviceType.MotionDetector;
                            break;
                        case InputChannelType.LightSensor:
                            inDev.FuncType = InputDeviceType.LightSensor;
                            break;
                        default:
                            inDev.FuncType = InputDeviceType.Unknown;
                            break;
                    }
                }
                else
                {
                    // A device with several channel types is MultiLsPd when both a motion detector
                    // and a light sensor are present, even alongside other types. For example,
                    // {Motion, Light, Button} gives MultiLsPd, while {Button, Light} gives
                    // Unknown.
                    bool b1 = groupList.Any(x => x.Key == InputChannelType.MotionDetector);
                    bool b2 = groupList.Any(x => x.Key == InputChannelType.LightSensor);

                    if (b1 && b2)
                    {
                        inDev.FuncType = InputDeviceType.MultiLsPd;
                    }
                    else
                    {
                        inDev.FuncType = InputDeviceType.Unknown;
                    }
                }
            }
        }
    }


}
