using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
	/// <summary>
	/// The firmware differ according the hardware. For instance, the hardware does not support DaliScan.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	[DataContract(Name = "ControllerType", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
	public enum ControllerType
	{
		[EnumMember(Value = "Unknown")]
		Unknown,
		[EnumMember(Value = "LUXeye Sense 10A BT")]
		Switch,
		[EnumMember(Value = "LUXeye Sense DALI BT")]
		Dali,
		[EnumMember(Value = "DALI BT")]
		DaliBt,
		[EnumMember(Value = "DALI Eco BT")]
		DaliEcoBt,
	}
}
