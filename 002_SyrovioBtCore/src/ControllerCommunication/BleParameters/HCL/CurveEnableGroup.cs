/*
 * Holds a 4-byte payload that ties a curve to a target group with an enable flag. Byte 0 is the
 * curve id, byte 1 the group and byte 2 the flag, while byte 3 is not touched by these properties.
 * The properties read and write Data directly, with no bit packing.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL
{
    /// <summary>
    /// Class CurveEnableGroup.
    /// </summary>
    /// <seealso cref="PcsParameter{byte[]}" />
    public class CurveEnableGroup : PcsParameter<byte[]>
    {
        #region Used Enums


        public enum MetaDataIndexes : byte
        {
            CurveId = 0,
            Group = 1,
            Enable = 2,
        }
        #endregion
        #region Parameter Data Limits

        public const int PackageSize = 4;
        #endregion
        #region Parameter fields

        public byte CurveId
        {
            get => Data[(byte)MetaDataIndexes.CurveId];
            set => Data[(byte)MetaDataIndexes.CurveId] = value;
        }


        /// <summary>
        /// Only the value 1 reads as enabled, so any other nonzero byte received reads false. The
        /// setter writes only 1 or 0.
        /// </summary>
        public bool Enabled
        {
            get => (Data[(byte)MetaDataIndexes.Enable] == 1);
            set => Data[(byte)MetaDataIndexes.Enable] = value ? (byte)1 : (byte)0;
        }
        public byte TargetGroup
        {
            get => Data[(byte)MetaDataIndexes.Group];
            set => Data[(byte)MetaDataIndexes.Group] = value;
        }
        #endregion
        public CurveEnableGroup(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.CurvesTimers,
                5,
                PropertyType.Short,
                nameof(CurveEnableGroup),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {

        }
    }
}
