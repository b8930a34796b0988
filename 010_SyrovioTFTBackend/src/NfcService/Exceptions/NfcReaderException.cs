/*
 * Exception type whose three constructors pass nothing, a message, or a message with an inner
 * exception on to System.Exception.
 */
using System;

namespace Syrovio.TFTBackend.NfcService.Exceptions
{
    public class NfcReaderException : Exception
    {
        public NfcReaderException()
        {

        }

        public NfcReaderException(string message)
            : base(message)
        {

        }

        public NfcReaderException(string message, Exception inner)
            : base(message, inner)
        {

        }
    }
}
