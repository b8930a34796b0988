using System;

namespace Syrovio.TFTBackend.BaseTypes.Exceptions
{
    /// <summary>
    /// The device on the reader is not one the app can handle.
    /// </summary>
    public class DeviceNotSupportedException : Exception
    {
        public DeviceNotSupportedException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
