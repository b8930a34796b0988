/*
 * Builds a 4-byte command to start or stop a curve for target groups at a chosen execution speed,
 * and sends it through SetAsync. The properties only write into Data, one byte each, and cannot be
 * read back.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL
{
    /// <summary>
    /// Class HclCurveFastPlay.
    /// </summary>
    /// <seealso cref="PcsParameter{byte[]}" />
    public class HclCurveFastPlay : PcsParameter<byte[]>
    {
        /// <summary>
        /// Enum MetaDataIndexes.
        /// </summary>
        public enum MetaDataIndexes : byte
        {
            Command = 0,
            CurveId = 1,
            TargetGroupMask = 2,
            ExecutionSpeed = 3,
        }

        /// <summary>
        /// Enum Commands.
        /// </summary>
        public enum Commands : byte
        {
            Start = 0x00,
            Stop = 0x01
        }

        /// <summary>
        /// Enum ExecutionSpeeds.
        /// </summary>
        public enum ExecutionSpeeds : byte
        {
            /// <summary>
            /// None and Fast share the value 0x00, so they produce the same byte and cannot be told
            /// apart.
            /// </summary>
            None = 0x00,
            Fast = 0x00,
            Medium = 0x01,
            Slow = 0x02
        }

        #region Parameter Data Limits
        public const int PackageSize = 4;
        #endregion
        #region Parameter fields
        /// <summary>
        /// The setters fill Data, but SetParametersAsync sends whatever array it is given, so Data
        /// must be passed to it for these values to go out.
        /// </summary>
        public Commands Command
        {
            set => Data[(byte)MetaDataIndexes.Command] = (byte)value;
        }

        public byte CurveId
        {
            set => Data[(byte)MetaDataIndexes.CurveId] = value;
        }

        public byte TargetGroup
        {
            set => Data[(byte)MetaDataIndexes.TargetGroupMask] = value;
        }

        public ExecutionSpeeds ExecutionSpeed
        {
            set => Data[(byte)MetaDataIndexes.ExecutionSpeed] = (byte)value;
        }
        #endregion
        public HclCurveFastPlay(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.CurvesTimers,
                4,
                PropertyType.Short,
                nameof(HclCurveFastPlay),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// Sets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async System.Threading.Tasks.Task<bool> SetParametersAsync(byte[] rawData)
        {
            // Nothing here checks the array's length against PackageSize.
            return await SetAsync(rawData);
        }
    }
}
