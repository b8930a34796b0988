/*
 * Serializable choice of the state after a failure: off, on, the last state, or standby.
 */
using System.Runtime.Serialization;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	[DataContract(Name = "StatesAfterFailure", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
	public enum StatesAfterFailure
	{
		[EnumMember]
		Off,
		[EnumMember]
		On,
		[EnumMember]
		LastState,
		[EnumMember]
		StandBy
	}
}
