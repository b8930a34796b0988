// Stand-in for the Plugin.BLE package (Bluetooth LE radio), which no registry serves here: only the members this project's code calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IService
    {
        Guid Id { get; }

        string Name { get; }

        bool IsPrimary { get; }

        IDevice Device { get; }

        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();

        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }
}
