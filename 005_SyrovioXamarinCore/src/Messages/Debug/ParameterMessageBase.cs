/*
 * Abstract base holding the PcsParameter for parameter debug messages; only subclasses can
 * construct it.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using ControllerCommunication.BleParameters;

    public abstract class ParameterMessageBase
    {
        protected ParameterMessageBase(PcsParameter pcsParameter)
        {
            this.PcsParameter = pcsParameter;
        }

        public PcsParameter PcsParameter { get; }
    }
}
