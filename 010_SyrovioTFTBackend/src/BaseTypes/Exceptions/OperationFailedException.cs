using System;

namespace Syrovio.TFTBackend.BaseTypes.Exceptions
{
    /// <summary>
    /// A device operation that failed. ErrorCode tells why: -1 read failed, -10 master passwords differ,
    /// -13 unlocking not allowed, -14 memory-bank CRC error.
    /// </summary>
    public class OperationFailedException : Exception
    {
        public OperationFailedException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
