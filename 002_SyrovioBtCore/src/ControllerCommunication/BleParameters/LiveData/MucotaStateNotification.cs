/*
 * Wraps the controller's one-byte Mucota state (short LiveData property 18) and exposes it as a
 * MucotaState.States value. Reads and writes go straight through the base Value, and the caller
 * supplies the starting byte at construction.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Mucota;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData
{
    /// <summary>
    /// This is a short parameter.
    /// Reflects the current Mucota state of the controller.
    /// </summary>
    public class MucotaStateNotification : PcsParameter<byte>
    {
        #region Public properties

        /// <summary>
        /// The getter casts Value to the enum. The setter narrows the enum back to a byte, so only
        /// its low byte is kept.
        /// </summary>
        public MucotaState.States State { get => (MucotaState.States)Value; set => Value = (byte)value; }

        #endregion

        #region Construction and initialization

        public MucotaStateNotification(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.LiveData,
                    18,
                    PropertyType.Short,
                    nameof(MucotaStateNotification)), parameterHandler, initValue)
        {

        }
        #endregion

    }
}
