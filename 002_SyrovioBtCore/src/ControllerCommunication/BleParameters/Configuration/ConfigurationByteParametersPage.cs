/*
 * Exposes a 17-byte configuration page as typed settings, each property reading or writing one
 * byte of Data in place. The buffer is the PackageSize array handed to the PcsParameter base under
 * the Bulk1 property. Offsets do not follow declaration order: ErrorFilter is at 11, PotiDisable
 * at 12, PresentationMode at 13, Tolerance at 14 and TwDetectionMode at 15, and byte 16 has no
 * property.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class ConfigurationByteParametersPage : PcsParameter<byte[]>
    {
        public const int PackageSize = 17;

        public ConfigurationByteParametersPage(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(TopicIds.ConfigurationParameter, (byte)ConfigurationParameterPropertyIds.Bulk1, PropertyType.Medium, typeof(ConfigurationByteParametersPage).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {   }

        /// <summary>
        /// Flags read any non-zero byte as true and are written as 0x01 or 0x00, so a stored 0x02
        /// reads as true but becomes 0x01 once the property is set.
        /// </summary>
        public bool LsAutomaticSwitchOff { get { return Data[0] > 0; } set { Data[0] = (byte)(value ? 0x01 : 0x00); } }
        public bool LsAutomaticSwitchOn { get { return Data[1] > 0; } set { Data[1] = (byte)(value ? 0x01 : 0x00); } }
        public bool MdAutomaticSwitchOn { get { return Data[2] > 0; } set { Data[2] = (byte)(value ? 0x01 : 0x00); } }        
        public bool StandByLevelState { get { return Data[3] > 0; } set { Data[3] = (byte)(value ? 0x01 : 0x00); } }
        public byte StandByLevel { get { return Data[4]; } set { Data[4] = value; } }
        /// <summary>
        /// Enum-typed settings cast the raw byte without a range check, so a byte outside the
        /// enum's defined members comes back as an undefined enum value.
        /// </summary>
        public StatesAfterFailure StateAfterPowerFailure { get { return (StatesAfterFailure)Data[5]; } set { Data[5] = (byte)value; } }
        public PushButtonBehaviours PushButtonBehaviour { get { return (PushButtonBehaviours)Data[6]; } set { Data[6] = (byte)value; } }
        public byte MaxLightLevel { get { return Data[7]; } set { Data[7] = value; } }
        public byte MinLightLevel { get { return Data[8]; } set { Data[8] = value; } }
        public byte SwitchOnMode { get { return Data[9]; } set { Data[9] = value; } }
        public byte SwitchOnLevel { get { return Data[10]; } set { Data[10] = value; } }
        public byte Tolerance { get { return Data[14]; } set { Data[14] = value; } }
        public byte ErrorFilter { get { return Data[11]; } set { Data[11] = value; } }
        public bool PotiDisable { get { return Data[12] > 0; } set { Data[12] = (byte)(value ? 0x01 : 0x00); } }
        public TwDetectionModes TwDetectionMode { get { return (TwDetectionModes)Data[15]; } set { Data[15] = (byte)value; } }        
        public bool PresentationMode { get { return Data[13] > 0; } set { Data[13] = (byte)(value ? 0x01 : 0x00); } }
    }
}
