/*
 * An error of the Bluetooth reader connection; the second constructor keeps the underlying
 * exception as InnerException.
 */
using System;

namespace Syrovio.TFTBackend.BluetoothService.Exceptions
{
    public class BluetoothReaderException : Exception
    {
        public BluetoothReaderException(string message) : base(message)
        {
        }

        public BluetoothReaderException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
