// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IDevice : IDisposable
    {
        Guid Id { get; }

        string Name { get; }

        int Rssi { get; }

        object NativeDevice { get; }

        DeviceState State { get; }

        IList<AdvertisementRecord> AdvertisementRecords { get; }

        Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default);

        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);

        Task<bool> UpdateRssiAsync();

        Task<int> RequestMtuAsync(int requestValue);

        bool UpdateConnectionInterval(ConnectionInterval interval);
    }
}
