/*
 * Stands in for a real BLE device by implementing IDevice with fixed, inert values. The query
 * methods return completed tasks that hold empty, false or zero results, so callers can await them
 * without any radio work. Looking up a single service throws instead.
 */
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public class NullBleDevice : IDevice
    {
        public Guid Id { get; } 
        public string Name { get; } = "OsbtR";
        public int Rssi { get; }
        public IList<AdvertisementRecord> AdvertisementRecords { get; } = new List<AdvertisementRecord>();
        public DeviceState State { get; }
        /// <summary>
        /// A boxed integer rather than a platform handle, so code that casts this to a native
        /// device type will throw.
        /// </summary>
        public object NativeDevice { get; } = 0;

#pragma warning disable CA1063 // Implement IDisposable Correctly
#pragma warning disable CA1063 // Implement IDisposable Correctly
#pragma warning disable CA1063 // Implement IDisposable Correctly
#pragma warning disable CA1063 // Implement IDisposable Correctly
        public void Dispose()
#pragma warning restore CA1063 // Implement IDisposable Correctly
#pragma warning restore CA1063 // Implement IDisposable Correctly
#pragma warning restore CA1063 // Implement IDisposable Correctly
#pragma warning restore CA1063 // Implement IDisposable Correctly
        { }

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            // Returns a completed task with an empty list, so service discovery finds nothing and
            // returns at once.
            return Task.FromResult<IReadOnlyList<IService>>(new List<IService>());
        }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            // This is not an async method, so the exception comes from the call itself rather than
            // from awaiting a returned task.
            throw new NotSupportedException();
        }

        public Task<bool> UpdateRssiAsync()
        {
            return Task.FromResult(false);
        }

        public Task<int> RequestMtuAsync(int requestValue)
        {
            return Task.FromResult(0);
        }

        public bool UpdateConnectionInterval(ConnectionInterval interval)
        {
            return false;
        }
    }
}
