using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL
{
    /// <summary>
    /// Class CurveTimerSummary.
    /// </summary>
    /// <seealso cref="PcsParameter{byte[]}" />
    public class CurveTimerSummary : PcsParameter<byte[]>
    {
        public enum MetaDataIndexes : byte
        {
            Curves = 0,
            Curves2 = 1,
            Timer = 2
        }

        #region Parameter Data Limits
        public const int PackageSize = 4;
        #endregion
        #region Parameter fields
        #endregion
        public CurveTimerSummary(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.CurvesTimers,
                0,
                PropertyType.Short,
                nameof(CurveTimerSummary),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// Gets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> GetParametersAsync(bool forceLoad = false)
        {
            //Reset flags
            ResetValues();
            //Retrieve curve and timer summary
            (bool operationSuccess, byte[] data) = await GetAsync(forceLoad);
            Data = data;
            return operationSuccess;
        }

        /// <summary>
        /// Determines whether [is curve valid] [the specified identifier].
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><c>true</c> if [is curve valid] [the specified identifier]; otherwise, <c>false</c>.</returns>
        public bool IsCurveValid(byte id)
        {
            return BitUtils.IsBitSet(Data[(byte)MetaDataIndexes.Curves], id);
        }

        /// <summary>
        /// Determines whether [is curve in advanced view] [the specified identifier].
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><c>true</c> if [is curve in advanced view] [the specified identifier]; otherwise, <c>false</c>.</returns>
        public bool IsCurveInAdvancedView(byte id)
        {
            return BitUtils.IsBitSet(Data[(byte)MetaDataIndexes.Curves], (byte)(id + 4));
        }

        /// <summary>
        /// Determines whether [is curve enabled] [the specified identifier].
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><c>true</c> if [is curve enabled] [the specified identifier]; otherwise, <c>false</c>.</returns>
        public bool IsCurveEnabled(byte id)
        {
            return BitUtils.IsBitSet(Data[(byte)MetaDataIndexes.Curves2], id);
        }

        /// <summary>
        /// Gets the first free curve.
        /// </summary>
        /// <returns>System.Byte.</returns>
        public byte GetFirstFreeCurve()
        {
            byte freeCurveId = 0xFF;
            for (byte i = 0; i < 2; i++)
            {
                if (!IsCurveValid(i)) //Check bit curve is free
                {
                    freeCurveId = i;
                    break;
                }
            }
            return freeCurveId;
        }

        /// <summary>
        /// Determines whether [is timer valid] [the specified identifier].
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><c>true</c> if [is timer valid] [the specified identifier]; otherwise, <c>false</c>.</returns>
        public bool IsTimerValid(byte id)
        {
            return BitUtils.IsBitSet(Data[(byte)MetaDataIndexes.Timer], id);
        }

        /// <summary>
        /// Determines whether [is timer enabled] [the specified identifier].
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns><c>true</c> if [is timer enabled] [the specified identifier]; otherwise, <c>false</c>.</returns>
        public bool IsTimerEnabled(byte id)
        {
            return BitUtils.IsBitSet(Data[(byte)MetaDataIndexes.Timer], (byte)(id + 4));
        }

        /// <summary>
        /// Gets the first free timer.
        /// </summary>
        /// <returns>System.Byte.</returns>
        public byte GetFirstFreeTimer()
        {
            byte freeTimerId = 0xFF;
            for (byte i = 0; i < 4; i++)
            {
                if (!IsTimerValid(i)) //Check bit timer is free
                {
                    freeTimerId = i;
                    break;
                }
            }
            return freeTimerId;
        }
    }
}
