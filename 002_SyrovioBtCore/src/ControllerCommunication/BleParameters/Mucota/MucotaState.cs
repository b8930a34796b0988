/*
 * Wraps one byte of the Mucota topic, property 0, as the States enum. State only casts to and from
 * the inherited Value, so reading or writing it goes through the base parameter's storage.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Mucota
{
    public class MucotaState : PcsParameter<byte>
    {
        public enum States : byte
        {
            Off = 0,
            On = 1,
            Success = 2,
            TimeOut = 3,
            Error = 4,
            Limbo = 5
        }

        public States State
        {
            get => (States)Value;
            set => Value = (byte)value;
        }

        /// <summary>
        /// The default initValue of 0 makes a new instance start as States.Off.
        /// </summary>
        public MucotaState(IPcsParameterHandler parameterHandler, byte initValue = 0) : base(
            new ParameterMetaData((byte)TopicIds.Mucota, 0, (byte)PropertyType.Short,
                nameof(MucotaState),
                StopConditions.None,
                8), parameterHandler, initValue)
        {
        }
    }
}
