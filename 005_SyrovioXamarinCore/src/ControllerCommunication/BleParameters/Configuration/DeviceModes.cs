/*
 * Serializable device operating mode, either normal or presentation; the data contract attributes
 * fix its name and members.
 */
using System.Runtime.Serialization;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	[DataContract(Name = "DeviceModes", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
	public enum DeviceModes
	{
		[EnumMember]
		Normal,
		[EnumMember]
		PresentationMode
	}
}
