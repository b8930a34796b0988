using System;

namespace Syrovio.TFTBackend.BaseTypes.Exceptions
{
    /// <summary>
    /// The tag refused the RF password presented to it.
    /// </summary>
    public class RFPasswordFailedException : Exception
    {
        public RFPasswordFailedException()
        {
        }

        public RFPasswordFailedException(string message) : base(message)
        {
        }
    }
}
