/*
 * Serializable choice of how a push button acts, from plain on/off to dimming with storing; the
 * members take the declaration-order values 0 to 3.
 */
using System.Runtime.Serialization;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
	[DataContract(Name = "PushButtonBehaviour", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
	public enum PushButtonBehaviours
	{
		[EnumMember]
		OnOff,
		[EnumMember]
		OnOffDimming,
		[EnumMember]
		On,
		[EnumMember]
		OnOffDimmingStore
	}
}
