using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
    public class IntegratedInputCapabilities : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;

        public List<InputDeviceCapabilities.DeviceBase> InputChannelsList;

        public IntegratedInputCapabilities(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo, 0x2D, PropertyType.Medium, typeof(IntegratedInputCapabilities).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
            InputChannelsList = new List<InputDeviceCapabilities.DeviceBase>();
        }

        /// <summary>
        /// Get the input device control ID. Range: 0-14, 14: IDV not correct
        /// </summary>
        /// <param name="index">3D array index. Range: 0-15</param>
        public byte GetDeviceID(byte index)
        {
            if (index < PackageSize)
            {
                return (byte)((Data[index] & 0x0F) >> 0);
            }

            return 0;
        }

        /// <summary>
        /// Get the input device functional type. 0x00: No Function, 0x01: Motion Detector, 0x02: Light Sensor, 0x03: Push Button, 0x0F: Device Id / IDV not correct
        /// </summary>
        /// <param name="index">3D array index. Range: 0-15 </param>
        public byte GetPPT(byte index)
        {
            if (index < PackageSize)
            {
                return (byte)((Data[index] & 0xF0) >> 4);
            }

            return 0;
        }

        /// <summary>
        /// Check if current field position has a device connected
        /// </summary>
        /// <param name="index">3D array index. Range: 0-15 </param>
        public bool HasDevice(byte index)
        {
            return index < PackageSize && Data[index] != 0x00;            
        }

        private void UpdateIntegratedInputChannelList()
        {
            InputChannelsList.Clear();

            for (byte i = 0; i < PackageSize; i++)
            {
                if (HasDevice(i))
                {
                    InputChannelsList.Add(new InputDeviceCapabilities.DeviceBase()
                    {
                        Address = (byte)(0x80 + i),
                        DeviceType = FieldDeviceType.InputDevice, 
                        DeviceID = this.GetDeviceID(i),
                        FuncType = (InputChannelType)this.GetPPT(i)
                    });
                }
            }
        }

        /// <summary>
        /// Get the input capabilities
        /// </summary>
        public async Task<bool> GetParameterAsync(bool forceLoad = false)
        {
            var (success, _) = await GetAsync(forceLoad);
            if (success)
            {
                UpdateIntegratedInputChannelList();
                return true;
            }

            return false;
        }
    }
}
