/*
 * Reads return a success flag together with the value, and writes return success as a bool, so
 * callers must check the flag before trusting a value. IPcsParameterHandler extends this to
 * PcsParameter objects, adds a forceUpdate switch on reads, and raises events for each package of
 * a long characteristic transfer.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    public interface ICharacteristicHandler<T>
    {
        Task<(bool success, T)> GetAsync();

        Task<bool> SetAsync(T value, CancellationToken cancellationToken = default);
    }

    public interface IPcsParameterHandler : ICharacteristicHandler<PcsParameter>
    {
        Task<bool> GetAsync(PcsParameter parameter, bool forceUpdate = false);

        Task<(bool success, T)> GetAsync<T>(PcsParameter<T> parameter, bool forceUpdate = false);

        Task<bool> SetAsync<T>(PcsParameter<T> parameter, T value);

        event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageSent;
        event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageReceived;
    }

    public enum TransmissionError
    {
        NoError,
        Error
    }
}
