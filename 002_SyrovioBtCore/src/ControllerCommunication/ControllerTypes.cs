using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;


namespace Syrovio.Bt.Core.ControllerCommunication
{
    [JsonConverter(typeof(StringEnumConverter))]
    [DataContract(Name = "ControllerTypes", Namespace = "http://schemas.example/2017/03/LUXeye")]
    public enum ControllerTypes
    {
        [EnumMember(Value = "Unknown")]
        Unknown = 0,

        [EnumMember(Value = "LUXeye Sense 10A BT")]
        LuxEyeSwitch = 1,

        [EnumMember(Value = "LUXeye Sense DALI BT")]
        LuxEyeDali = 2,

        [EnumMember(Value = "DALI Acu BT")]
        DaliAcuBt = 3,

        [EnumMember(Value = "DALI Eco BT")]
        DaliEcoBt = 4,

        [EnumMember(Value = "DALI Eco RTC BT")]
        DaliEcoRtcBt = 5,

        // Controllers with integrated push-button inputs (the demo's virtual devices simulate their inputs)
        PbCh1m2 = 6,
        PbCh1m2s = 7,
        PbCh1m4 = 8,
        PbCh3m8 = 9,
        PBCCh3m1 = 10,

        // Controllers of the earlier product line that stored configurations (profiles) still name
        LuxEye = 11,
        LuxEyeMasterSlave = 12,
        ProEyeKnx = 13,
        PurEyeSlave = 14,

        // Not a controller: parameters that every controller type has
        UserType = 15,

        // Controller types the Control app's controller table (001 AppControllersConfiguration) names
        LuxTreeV1 = 16,
        LuxTree5V1 = 17,
        OutdoorLed = 18
    }
}
