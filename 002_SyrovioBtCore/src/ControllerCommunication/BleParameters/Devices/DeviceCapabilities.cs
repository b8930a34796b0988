/*
 * Looks up a device's actuator type across four capability messages, each a DeviceCapabilitiesBase
 * bound to property ids DeviceCapabilities1 to DeviceCapabilities4 and covering 16 devices.
 * DeviceCapabilitiesUpdateAsync loads all four messages. GetActuatorType turns a device id into a
 * message and a position inside it.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
	public class DeviceCapabilities
	{
		private List<DeviceCapabilitiesBase> _deviceCapabilities;
		private const int DevicesPerCapabilitiesMsg = 16;

		public DeviceCapabilities(IPcsParameterHandler parameterHandler)
		{
			_deviceCapabilities = new List<DeviceCapabilitiesBase>()
			{
				new DeviceCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.DeviceCapabilities1),
				new DeviceCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.DeviceCapabilities2),
				new DeviceCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.DeviceCapabilities3),
				new DeviceCapabilitiesBase(parameterHandler, ConnectedDevicesInfoPropertyIds.DeviceCapabilities4)
			};
		}

		public async Task DeviceCapabilitiesUpdateAsync(bool forceLoad = false)
		{
			// The four loads run one after another. Each is awaited before the next starts.
			await _deviceCapabilities[0].GetParametersAsync(forceLoad);
			await _deviceCapabilities[1].GetParametersAsync(forceLoad);
			await _deviceCapabilities[2].GetParametersAsync(forceLoad);
			await _deviceCapabilities[3].GetParametersAsync(forceLoad);
		}

		public ActuatorType GetActuatorType(int deviceId)
		{
			int deviceCapabilitesIndex = deviceId / DevicesPerCapabilitiesMsg;
			// Only ids 0–63 get past this check. For example, deviceId 37 gives message 37 / 16 =
			// 2 and local index 37 − 32 = 5.
			if (deviceId >= 4 * DevicesPerCapabilitiesMsg)
			{
				throw new ArgumentOutOfRangeException();
			}
			return _deviceCapabilities[deviceCapabilitesIndex].GetActuatorType(deviceId - (deviceCapabilitesIndex * DevicesPerCapabilitiesMsg));
		}
	}
}
