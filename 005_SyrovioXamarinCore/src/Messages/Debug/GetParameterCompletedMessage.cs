/*
 * Debug message for a completed parameter read, adding an elapsed-time value to the parameter kept
 * by the base.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using ControllerCommunication.BleParameters;

    public class GetParameterCompletedMessage : ParameterMessageBase
    {
        public GetParameterCompletedMessage(PcsParameter pcsParameter, long elapsedTime)
            : base(pcsParameter)
        {
            this.ElapsedTime = elapsedTime;
        }

        public long ElapsedTime { get; }
    }
}
