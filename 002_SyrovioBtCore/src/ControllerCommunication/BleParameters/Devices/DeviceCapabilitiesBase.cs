/*
 * Loads a 16-byte connected-devices capabilities page whose property id is chosen by the caller,
 * and classifies single bytes of it as actuator types. The page is fetched through the base
 * GetAsync. GetActuatorType reads whatever Data currently holds, so its results depend on a load
 * having happened first.
 */
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
    public class DeviceCapabilitiesBase : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;

        public DeviceCapabilitiesBase(IPcsParameterHandler parameterHandler, ConnectedDevicesInfoPropertyIds capabilitiesId) : base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo, (byte)capabilitiesId, PropertyType.Medium, GetCapabilitiesId(capabilitiesId), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {            
        }

        /// <summary>
        /// Get the data. For device sensors, load the device input capabilities before (else: no sensors would be found)
        /// </summary>
        public async Task<(bool success, byte[] parameters)> GetParametersAsync(bool forceLoad = false)
        {
            return await GetAsync(forceLoad);
        }

        /// <summary>
        /// The parameter name is the last character of the enum member's name. A value with no
        /// defined name yields an empty string.
        /// </summary>
        private static string GetCapabilitiesId(ConnectedDevicesInfoPropertyIds capabilitiesId)
        {
            var capabilitiesIdStr = Enum.GetName(typeof(ConnectedDevicesInfoPropertyIds), capabilitiesId);
            if (capabilitiesIdStr != null) return capabilitiesIdStr.Substring(capabilitiesIdStr.Length - 1);
            return "";
        }

        /// <summary>
        /// An index outside Data throws inside the try, is logged, and becomes 0.
        /// </summary>
        private byte GetTypeRawValue(int index)
        {
            try
            {
                return Data[index];
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("GetTypeRawValue", ex);
                return 0;
            }
        }

        public ActuatorType GetActuatorType(int index)
        {
            var val = GetTypeRawValue(index);
            // Values 0 to 10 and 0xFF map directly to ActuatorType; anything else, for example 11
            // or 0x80, becomes Unknown.
            return val <= 10 || val == 0xFF
                ? (ActuatorType) val
                : ActuatorType.Unknown;
        }
    }
}
