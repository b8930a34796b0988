/*
 * Serializable TW detection setting: not present, present, or automatic, with the values 0 to 2 in
 * declaration order.
 */
using System.Runtime.Serialization;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	[DataContract(Name = "TwDetectionMode", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
	public enum TwDetectionModes
	{
		[EnumMember]
		NotPresent,
		[EnumMember]
		Present,
		[EnumMember]
		Automatic
	}
}
