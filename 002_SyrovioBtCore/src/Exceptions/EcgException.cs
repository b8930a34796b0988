using System;

namespace Syrovio.Bt.Core.Exceptions
{
    /// <summary>
    /// A failed exchange with a controller (ECG: the electronic control gear the app talks to).
    /// </summary>
    public class EcgException : Exception
    {
        public EcgException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The controller did not answer in time.
    /// </summary>
    public class EcgTimeoutException : EcgException
    {
        public EcgTimeoutException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The controller was disconnected during the exchange.
    /// </summary>
    public class EcgDisconnectedException : EcgException
    {
        public EcgDisconnectedException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The controller does not offer a characteristic the exchange needs.
    /// </summary>
    public class BleCharNotSupportException : Exception
    {
        public BleCharNotSupportException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
