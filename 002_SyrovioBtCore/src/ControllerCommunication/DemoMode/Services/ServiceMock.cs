/*
 * Implements a Plugin.BLE GATT service in memory. Subclasses fill Characteristics in their
 * constructors, and both async lookups answer from that list with already-completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Services
{
    public class ServiceMock : IService, IDisposable
    {
        #region IService

        public Guid Id { get; private set; }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
        {
            return Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics);
        }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            // Yields null when no characteristic has the requested Id; with duplicate ids, the
            // first one in list order wins.
            return Task.FromResult(Characteristics.FirstOrDefault(c => c.Id == id));
        }

        public string Name { get; private set; }

        public bool IsPrimary { get; private set; }

        public IReadOnlyList<ICharacteristic> Characteristics { get; protected set; }

        #endregion

        public IDevice Device { get; }

        public ServiceMock(Guid id, string name = "MyService", bool isPrimary = true)
        {
            Id = id;
            Name = name;
            IsPrimary = isPrimary;
            // Starts with an empty list, so a subclass that adds nothing still returns an empty
            // list from GetCharacteristicsAsync.
            Characteristics = new List<ICharacteristic>();
        }

        public void Dispose()
        {
            ((IDisposable)Device)?.Dispose();
        }
    }
}
