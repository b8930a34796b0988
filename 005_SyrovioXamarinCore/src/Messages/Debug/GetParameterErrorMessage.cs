/*
 * Debug message for a failed parameter read, pairing the parameter from the base with the
 * exception that was raised.
 */
namespace Syrovio.Xamarin.Core.Messages.Debug
{
    using System;

    using ControllerCommunication.BleParameters;

    public class GetParameterErrorMessage : ParameterMessageBase
    {
        public GetParameterErrorMessage(PcsParameter pcsParameter, Exception exception)
            : base(pcsParameter)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; }
    }
}
