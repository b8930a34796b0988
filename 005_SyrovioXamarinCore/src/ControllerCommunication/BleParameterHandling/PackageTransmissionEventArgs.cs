/*
 * Carries the result of one transmitted package of a long characteristic transfer. It holds an
 * error code and, when the four-argument constructor is used, the total data size, the running
 * total sent so far and this package's own size.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public class PackageTransmissionEventArgs : EventArgs
    {
        public PackageTransmissionEventArgs(TransmissionError transmissionError, uint dataSize, uint totalDataTransmitted, uint dataTransmitted)
            : this(transmissionError)
        {
            DataSize = dataSize;
            DataTransmitted = dataTransmitted;
            TotalDataTransmitted = totalDataTransmitted;
        }

        /// <summary>
        /// With this constructor alone, the size properties stay at zero.
        /// </summary>
        public PackageTransmissionEventArgs(TransmissionError transmissionError)
        {
            TransmissionError = transmissionError;
        }

        public uint DataSize { get; }

        private uint DataTransmitted { get; }

        public uint TotalDataTransmitted { get; }

        public TransmissionError TransmissionError { get; }
    }
}
