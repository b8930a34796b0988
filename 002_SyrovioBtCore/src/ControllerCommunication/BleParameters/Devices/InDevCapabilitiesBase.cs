using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
    public class InDevCapabilitiesBase : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;
        ConnectedDevicesInfoPropertyIds _inputCapabilitiesNr;

        public InDevCapabilitiesBase(IPcsParameterHandler parameterHandler, ConnectedDevicesInfoPropertyIds InputCapabilitiesNr) : base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo, (byte)InputCapabilitiesNr, PropertyType.Medium, typeof(InDevCapabilitiesBase).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
            _inputCapabilitiesNr = InputCapabilitiesNr;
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

        /// <summary>
        /// Get capabilities parameter
        /// </summary>
        public async Task<bool> GetParameterAsync(bool forceLoad = false)
        {
            var (success, _) = await GetAsync(forceLoad);
            return success;
        }
    }
}
