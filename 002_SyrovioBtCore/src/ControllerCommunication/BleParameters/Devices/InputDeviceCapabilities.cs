/*
 * Combines the input-device capability pages into one 64-entry table and turns it into a list of
 * connected input channels. GetParameterAsync loads the pages in order, copies each one into the
 * flat buffer at 16 bytes per page, and rebuilds InputChannelsList. The index accessors then
 * decode each entry's low nibble as the device ID and its high nibble as the functional type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
    public class InputDeviceCapabilities
    {
        public struct DeviceBase
        {
            public byte                 Address;
            public FieldDeviceType      DeviceType;
            public byte                 DeviceID;
            public InputChannelType     FuncType;
        }

        /// <summary>
        /// Four pages of InDevCapabilitiesBase.PackageSize (16) entries each.
        /// </summary>
        private const int                               DevicesCount = 64;

        /// <summary>
        /// Page i occupies offsets i*16 to i*16+15, so entry 20 is the fifth byte of the second
        /// page.
        /// </summary>
        private byte[]                                  _capabilitiesRawData;
        private List<InDevCapabilitiesBase>             _inDevCapabilitiesListParam;
        /// <summary>
        /// Null until the first GetParameterAsync that completes, and replaced by a new list on
        /// each rebuild.
        /// </summary>
        public List<DeviceBase>                         InputChannelsList;
        
        public InputDeviceCapabilities(IPcsParameterHandler parameterHandler)
        {
            _capabilitiesRawData = new byte[DevicesCount];

            _inDevCapabilitiesListParam = new List<InDevCapabilitiesBase>()
            {
                new InDevCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.InputDeviceCapabilities1),
                new InDevCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.InputDeviceCapabilities2),
                new InDevCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.InputDeviceCapabilities3),
                new InDevCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.InputDeviceCapabilities4),
            };
        }

        /// <summary>
        /// Get the input device control ID. Range: 0-14, 14: IDV not correct
        /// </summary>
        /// <param name="index">3D array index. Range: 0-63 </param>
        public byte GetDeviceID(byte index)
        {
            if (index < DevicesCount)
            {
                // Example: an entry of 0x13 gives device ID 3 here and functional type 1 from
                // GetPPT; indexes 64 and above return 0.
                return (byte)((_capabilitiesRawData[index] & 0x0F) >> 0);
            }

            return 0;
        }
        
        /// <summary>
        /// Get the input device functional type. 0x00: No Function, 0x01: Motion Detector, 0x02: Light Sensor, 0x03: Push Button, 0x0F: Device Id / IDV not correct
        /// </summary>
        /// <param name="index">3D array index. Range: 0-63 </param>
        public byte GetPPT(byte index)
        {
            if (index < DevicesCount)
            {
                return (byte)((_capabilitiesRawData[index] & 0xF0) >> 4);
            }

            return 0;
        }

        /// <summary>
        /// Check if current field position has a device connected
        /// </summary>
        /// <param name="index">3D array index. Range: 0-63 </param>
        public bool HasDevice(byte index)
        {
            return (index < DevicesCount)
                ? _capabilitiesRawData[index] != 0x00
                : false;
        }

        private void UpdateInDevCapList()
        {
            InputChannelsList = new List<DeviceBase>();

            // Addresses are the table indexes 0 to 63, and every non-zero entry becomes one
            // channel with its two nibbles decoded.
            for (byte i = 0; i < DevicesCount; i++)
            {
                if (HasDevice(i))
                {
                    InputChannelsList.Add(new DeviceBase()
                    {
                        Address = i,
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
            for (int i = 0; i < _inDevCapabilitiesListParam.Count; i++)
            {
                // Only the first three pages are requested. The fourth page's Data is replaced
                // with zeros, so entries 48 to 63 always read as empty.
                if (i < 3)
                {
                    if (!await _inDevCapabilitiesListParam[i].GetParameterAsync(forceLoad))
                    {
                        // A failed page stops the load before UpdateInDevCapList. Earlier pages
                        // are already copied into the buffer, but InputChannelsList keeps its
                        // previous contents.
                        return false;
                    }
                }
                else
                {
                    // --> No params available more
                    _inDevCapabilitiesListParam[i].Data = new byte[InDevCapabilitiesBase.PackageSize];
                }
                Array.Copy(_inDevCapabilitiesListParam[i].Data, 0, _capabilitiesRawData, (i * InDevCapabilitiesBase.PackageSize), InDevCapabilitiesBase.PackageSize);
            }

            UpdateInDevCapList();
            return true;
        }
    }
}
