using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;
using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL
{
    /// <summary>
    /// Class CurveTimerDelete.
    /// </summary>
    /// <seealso cref="PcsParameter{byte[]}" />
    public class CurveTimerDelete : PcsParameter<byte[]>
    {
        /// <summary>
        /// Flags Curves Characteristics.
        /// </summary>
        [Flags]
        public enum Characteristics : byte
        {
            Curve = 1,
            Timer = 2
        }

        /// <summary>
        /// Flags Curves.
        /// </summary>
        [Flags]
        public enum Curves
        {
            None = 0,
            Curve1 = 1,
            Curve2 = 2,
            CurveAll = 0xF
        }

        /// <summary>
        /// Flags Timers
        /// </summary>
        [Flags]
        public enum Timers
        {
            None = 0,
            Tim1 = 1 << 4,
            Tim2 = 2 << 4,
            Tim3 = 4 << 4,
            Tim4 = 8 << 4,
            TimAll = 0xF << 4
        }

        public enum MetaDataIndexes : byte
        {
            DevId = 0,
        }

        #region Parameter Data Limits

        public const int PackageSize = 4;
        #endregion
        #region Parameter fields
        #endregion
        const int WaitTimeAfterCommand = 10;
        public CurveTimerDelete(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.CurvesTimers,
                3,
                PropertyType.Short,
                nameof(CurveTimerDelete),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// Sets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> SetParametersAsync(byte[] behaviourByte)
        {
            return await SetAsync(behaviourByte);
        }

        /// <summary>
        /// Deletes the curves asynchronous.
        /// </summary>
        /// <param name="bitMask">The bit mask.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> DeleteCurvesAsync(Curves bitMask)
        {
            bool retVal = false;

            HclParametersUtils.InitializeDataParametes(Data);
            Data[(byte)MetaDataIndexes.DevId] = (byte)bitMask;
            retVal = await SetParametersAsync(Data);
            await Task.Delay(WaitTimeAfterCommand); // Add some time for HLC
            return retVal;
        }

        /// <summary>
        /// Deletes the timers asynchronous.
        /// </summary>
        /// <param name="bitMask">The bit mask.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> DeleteTimersAsync(Timers bitMask)
        {
            bool retVal = false;

            HclParametersUtils.InitializeDataParametes(Data);
            Data[(byte)MetaDataIndexes.DevId] = (byte)bitMask;
            retVal = await SetParametersAsync(Data);
            await Task.Delay(WaitTimeAfterCommand); // Add some time for HLC
            return retVal;
        }

        /// <summary>
        /// Deletes all asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> DeleteAllAsync()
        {
            bool retVal = false;

            HclParametersUtils.InitializeDataParametes(Data);
            Data[(byte)MetaDataIndexes.DevId] = 0xFF;
            retVal = await SetParametersAsync(Data);
            await Task.Delay(WaitTimeAfterCommand); // Add some time for HLC
            return retVal;
        }

        /// <summary>
        /// Deletes all timers asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> DeleteAllTimersAsync()
        {
            bool retVal = false;

            HclParametersUtils.InitializeDataParametes(Data);
            Data[(byte)MetaDataIndexes.DevId] = 240;
            retVal = await SetParametersAsync(Data);
            await Task.Delay(WaitTimeAfterCommand); // Add some time for HLC
            return retVal;
        }

        /// <summary>
        /// Converts a curve id to corresponding bitmask
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Curves.</returns>
        public Curves ConvertCurveIdTobitMask(byte id)
        {
            switch (id)
            {
                case 0: return Curves.Curve1;
                case 1: return Curves.Curve2;
                default: return Curves.None;
            }
        }

        /// <summary>
        /// Converts the timer identifier to bit mask.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Timers.</returns>
        public Timers ConvertTimerIdTobitMask(byte id)
        {
            switch (id)
            {
                case 0: return Timers.Tim1;
                case 1: return Timers.Tim2;
                case 2: return Timers.Tim3;
                case 3: return Timers.Tim4;
                default: return Timers.None;
            }
        }
    }
}
